/*
 * Runs the escape cutscene: StartCutscene records progress and plays the Escape animator state,
 * and the parameterless public steps then carry the player under PlayerFollowTarget, drive its run
 * and jump bools, hand it to the barge and switch to the ghost win scene.
 * StartSynchingPlayerCamera must run before the later steps, because it fills the player fields
 * they use. CleanUpCutscene clears the guard flag so the cutscene can play again.
 */
using UnityEngine;

public class GarbageEscapeCutscene : MonoBehaviour 
{
  public Camera CutSceneCamera;
  public Transform PlayerFollowTarget;
  public float InitialMoveTime;
  public Transform EscapeBargeTransform;
  public GhostWin1Cutscene GhostWinScene;

  private bool _isPlaying;

  private CharacterModel _playerCharacterModel;
  private Transform _playerTransform;

  // Use this for initialization
  void Start()
  {
    CleanUpCutscene();
  }

  public void CleanUpCutscene()
  {
    // Destroys whatever is parented under the follow target and the cutscene camera, which
    // includes the player once StartSynchingPlayerCamera has attached it there.
    TransformUtils.DestroyAllChildren(PlayerFollowTarget);
    TransformUtils.DestroyAllChildren(CutSceneCamera.transform);
    _isPlaying = false;
  }

  public void StartCutscene()
  {
    // Blocks repeat calls, such as the trigger firing again, until CleanUpCutscene clears the
    // flag.
    if (_isPlaying)
    {
      return;
    }

    _isPlaying = true;
    Singleton<MetagameProgressManager>.Instance.SetProgress(MetagameProgress.P2_FirstHumanEscaped);
    Singleton<CutSceneManager>.Instance.SetStoryModeFirstLevelIntroSpeechOverride("LevelIntroAfterEscape");
    Singleton<MetagameProgressManager>.Instance.SaveFirstEscapedHumanData();

    // Layer 0 at normalized time 0 restarts the Escape state from its beginning, even if it has
    // already played.
    GetComponent<Animator>().Play("Escape", 0, 0.0f);
  }

  public void StartSynchingPlayerCamera()
  {
    FirstPersonMover firstPersonMover = Singleton<CharacterTracker>.Instance.GetPlayer();
    firstPersonMover.ReparentCamera(CutSceneCamera.transform, 
                                    InitialMoveTime, 
                                    completeCallback: null);

    // disable input control for player
    firstPersonMover.GetComponent<PlayerInputController>().enabled = false;
    Rigidbody playerRigidBody = firstPersonMover.GetComponent<Rigidbody>();
    // Making the body kinematic and freezing all constraints stops physics from fighting the
    // parent-driven movement that follows.
    playerRigidBody.isKinematic = true;
    playerRigidBody.constraints = RigidbodyConstraints.FreezeAll;

    // reparent player so all his movement is now managed by the following
    firstPersonMover.transform.SetParent(PlayerFollowTarget, true);

    // SetParent kept the world pose, so MoveLocalToZero glides the player to the follow target's
    // origin and rotation over InitialMoveTime and then removes itself.
    MoveLocalToZero moveLocalToZero = firstPersonMover.gameObject.AddComponent<MoveLocalToZero>();
    moveLocalToZero.StartMoving(InitialMoveTime);

    firstPersonMover.enabled = false;
    _playerTransform = firstPersonMover.transform;
    _playerCharacterModel = firstPersonMover.GetCharacterModel();

    // Clears the jump and air-cleave bools so the player is not left in a mid-air pose while it is
    // carried.
    _playerCharacterModel.SetUpperBool("IsJumping", false);
    _playerCharacterModel.SetUpperBool("StrikeAirCleave", false);
    _playerCharacterModel.SetLegsBool("IsJumping", false);

    Singleton<GameUIRoot>.Instance.EnergyUI.Hide();
    Singleton<GameUIRoot>.Instance.CloneUI.Hide();
  }

  public void StartRunning()
  {
    _playerCharacterModel.SetUpperBool("IsMoving", true);
    _playerCharacterModel.SetLegsBool("IsMoving", true);
  }

  public void StopRunning()
  {
    _playerCharacterModel.SetUpperBool("IsMoving", false);
    _playerCharacterModel.SetLegsBool("IsMoving", false);
  }

  public void StartJumping()
  {
    _playerCharacterModel.SetLegsBool("IsJumping", true);
    _playerCharacterModel.PlayLegs("Jump");
  }

  public void StopJumping()
  {
    _playerCharacterModel.SetLegsBool("IsJumping", false);
  }

  public void ReparentPlayerToBarge()
  {
    _playerTransform.SetParent(EscapeBargeTransform, true);
  }

  public void ShowGhostWinScene()
  {
    Camera.main.gameObject.SetActive(false);
    CutSceneCamera.enabled = true;
    GhostWinScene.StartCutscene();
  }
}
