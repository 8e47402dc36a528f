/*
 * Runs the hideout scene. On start it announces itself and spawns a frozen robot for the first
 * escaped human. It hands out garbage-bot travel points one at a time. When the bot drops the
 * player, it freezes the player, moves them into PlayerContainer and plays the intro animations on
 * both robots.
 */
using UnityEngine;

public class HideoutBuilding : MonoBehaviour
{
    public Transform[] GarbageBotTravelPoints;
    public GameObject TravelPointsRoot;
    public Transform PreviousHumanContainer;
    public Transform PlayerContainer;
    public ITweenHash PlayerRotateToFirstHumanHash;
    public float PlayerParentMoveTime;
    public Animator UnderRoomAnimator;
    public Transform CameraHolder;
    public float CameraReparentTime;
    private CharacterModel _playerCharacterModel;

    private CharacterModel _prevHumanCharacterModel;

    /// <summary>
    /// Index into GarbageBotTravelPoints; GetCurrentTravelTarget returns null once
    /// AdvanceToNextTravelTarget has moved it past the end.
    /// </summary>
    private int _currentTravelPointIndex;

    private FirstPersonMover _prevHumanRobot;

    void Awake()
    {
        // Hides the travel point markers; their Transforms are still handed out as targets.
        TravelPointsRoot.SetActive(false);
    }

    void Start()
    {
        Singleton<GlobalEventManager>.Instance.Dispatch("HideoutBuildingSpawned", this);
        spawnPreviousHuman();
    }

    public Transform GetCurrentTravelTarget()
    {
        if (_currentTravelPointIndex < GarbageBotTravelPoints.Length)
        {
            return GarbageBotTravelPoints[_currentTravelPointIndex];
        }
        return null;
    }

    public void AdvanceToNextTravelTarget()
    {
        _currentTravelPointIndex++;
    }

    private void spawnPreviousHuman()
    {
        // Containers are cleared first, so a repeated spawn leaves no earlier robot or camera
        // behind.
        TransformUtils.DestroyAllChildren(CameraHolder);
        TransformUtils.DestroyAllChildren(PlayerContainer);
        TransformUtils.DestroyAllChildren(PreviousHumanContainer);
        EscapedHumanData previousHumanData = Singleton<MetagameProgressManager>.Instance.GetFirstEscapedHumanData();
        // The spawned robot takes the first escaped human's favourite colour.
        Color favouriteColor = Singleton<HumanFactsManager>.Instance.GetFavColor(previousHumanData.HumanFacts.FavouriteColorIndex).ColorValue;
        _prevHumanRobot = Singleton<GameFlowManager>.Instance.SpawnPlayer(PreviousHumanContainer, true, false, favouriteColor);
        _prevHumanCharacterModel = _prevHumanRobot.GetCharacterModel();
        _prevHumanRobot.SetEquippedWeaponType(WeaponType.Sword);
        // Kinematic, fully frozen and with zero velocities, so the display robot stays in place.
        // Its input controller is destroyed and its camera holder disabled, so it can't be steered
        // or take over the view.
        _prevHumanRobot.GetComponent<Rigidbody>().isKinematic = true;
        _prevHumanRobot.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        _prevHumanRobot.GetComponent<Rigidbody>().velocity = Vector3.zero;
        _prevHumanRobot.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        Destroy(_prevHumanRobot.GetComponent<PlayerInputController>());
        _prevHumanRobot.transform.SetParent(PreviousHumanContainer, true);
        _prevHumanRobot.CameraHolderTransform.gameObject.SetActive(false);
    }

    public void OnPlayerDroppedByGarbageBot()
    {
        UnderRoomAnimator.Play("PlayerFallsDown", 0, 0f);
        Singleton<GlobalEventManager>.Instance.Dispatch("PlayerEnteredHideoutShaft");
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        // The player is frozen the same way, but its input is only disabled, and the camera moves
        // to CameraHolder over CameraReparentTime.
        player.GetComponent<PlayerInputController>().enabled = false;
        player.GetComponent<Rigidbody>().isKinematic = true;
        player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        player.GetCharacterModel().DropAllWeapons();
        player.ReparentCamera(CameraHolder, CameraReparentTime);
        player.enabled = false;

        // Reparented keeping its world position; MoveLocalToZero then slides it to the container's
        // origin over PlayerParentMoveTime.
        player.transform.SetParent(PlayerContainer, true);
        MoveLocalToZero moveToZero = player.gameObject.AddComponent<MoveLocalToZero>();
        moveToZero.StartMoving(PlayerParentMoveTime, null);
        _playerCharacterModel = player.GetCharacterModel();
        // Clears the air-strike flag and the rotations, so the intro animation starts from a
        // neutral pose.
        _playerCharacterModel.SetUpperBool("StrikeAirCleave", false);
        _playerCharacterModel.TorsoTransform.localEulerAngles = Vector3.zero;
        _playerCharacterModel.transform.localEulerAngles = Vector3.zero;
        _playerCharacterModel.PlayLegs("HideoutPlayerIntro");
        _playerCharacterModel.PlayUpper("HideoutPlayerIntro");

        _prevHumanCharacterModel.PlayUpper("HideoutOtherPlayerIntro");

        Singleton<GameUIRoot>.Instance.EnergyUI.Hide();
        Singleton<GameUIRoot>.Instance.CloneUI.Hide();
    }
}
