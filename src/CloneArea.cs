/*
 * Manages the row of idle player clones standing behind a door. On each GameRestarted event the
 * row is rebuilt with as many clones as CloneManager reports, each placed at PlayerEndPoint plus a
 * multiple of DistanceBetweenClones. CreateNewClone instead runs a timed door sequence that spawns
 * one clone and tweens it into the next slot. Clones are spawned neutral, with camera and input
 * off and a sword equipped. ActivateNextClone turns the most recently added clone into the active
 * player.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CloneArea : MonoBehaviour 
{
    public Animator DoorAnimator;
    public GameObject DoorCollider;

    public Transform PlayerSpawnPoint;
    public Transform PlayerEndPoint;
    public Vector3 CloneRotation;
    public Vector3 DistanceBetweenClones;

    /// <summary>
    /// Holds the idle clones in spawn order. The last entry is the one ActivateNextClone takes.
    /// </summary>
    private List<FirstPersonMover> _clones;

    private void Awake()
    {
        _clones = new List<FirstPersonMover>();
    }

    void Start() 
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", onNewGameStarted);
    }

    void OnDestroy() 
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", onNewGameStarted);
    }

    private void onNewGameStarted()
    {
        // Existing clones are destroyed first, so the rebuilt row matches the current count
        // exactly.
        RemoveAllClones();
        int numClones = Singleton<CloneManager>.Instance.GetNumClones();
        for(int i = 0; i < numClones; i++)
        {
            FirstPersonMover clone = spawnClone();
            clone.transform.position = getClonePosition(i);
        }
    }

    public void RemoveAllClones()
    {
        for(int i = 0; i < _clones.Count; i++)
        {
            Destroy(_clones[i].gameObject);
        }

        _clones.Clear();
    }

    /// <summary>
    /// Drops every clone that is no longer alive. The loop walks backwards so RemoveAt does not
    /// skip entries.
    /// </summary>
    public void onPlayerKilledClone()
    {
        for(int i = _clones.Count-1; i >= 0; i--)
        {
            if(!_clones[i].IsAlive())
            {
                _clones.RemoveAt(i);
            }
        }
    }

    public void CreateNewClone(bool initiatedByPlayer)
    {
        StartCoroutine(RunCloneSequence(initiatedByPlayer));
    }

    IEnumerator RunCloneSequence(bool initiatedByPlayer)
    {
        DoorAnimator.Play("Open");
        DoorCollider.SetActive(false);

        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if(initiatedByPlayer)
        {
            player.SetCameraLookAtTarget(DoorAnimator.transform);
        }

        // The door opens, the clone appears 0.5 s later, the door closes after another 0.5 s, and
        // the camera is released 0.5 s after that, about 1.5 s in all.
        yield return new WaitForSeconds(0.5f);

        FirstPersonMover clone = spawnClone();

        // The slot comes from CloneManager's count, not from _clones.Count, so that count must
        // already include this clone. For example, a count of 3 sends the clone to slot 2, which
        // is PlayerEndPoint + 2 * DistanceBetweenClones.
        int cloneNum = Singleton<CloneManager>.Instance.GetNumClones();
        iTween.MoveTo(clone.gameObject, getClonePosition(cloneNum - 1), 2f);

        // The player's camera follows the door and then the clone only when the player started the
        // sequence.
        if(initiatedByPlayer)
        {
            player.SetCameraLookAtTarget(clone.transform);
        }

        yield return new WaitForSeconds(0.5f);

        DoorAnimator.Play("Close");
        DoorCollider.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        if(initiatedByPlayer)
        {
            player.ClearCameraLookAtTarget();
        }
    }

    private Vector3 getClonePosition(int cloneIndex)
    {
        // Slot 0 is PlayerEndPoint itself, and each further index adds one DistanceBetweenClones
        // offset.
        return PlayerEndPoint.position + (DistanceBetweenClones * cloneIndex);
    }

    private FirstPersonMover spawnClone()
    {
        FirstPersonMover clone = Singleton<GameFlowManager>.Instance.SpawnPlayer(PlayerSpawnPoint, true, false);

        clone.transform.SetParent(Singleton<WorldRoot>.Instance.transform, true);
        clone.transform.eulerAngles = CloneRotation;
        clone.IsNeutral = true;
        clone.SetCameraEnabled(false);
        clone.GetComponent<PlayerInputController>().enabled = false;
        clone.SetEquippedWeaponType(WeaponType.Sword);
        clone.gameObject.AddComponent<CloneUpgradeRoomController>();

        _clones.Add(clone);

        return clone;
    }

    public void ActivateNextClone()
    {
        if(Camera.main != null)
        {
            // The current main camera object is destroyed before the clone's own camera is
            // enabled.
            Destroy(Camera.main.gameObject);
        }

        // This expects at least one idle clone. The newest clone is taken and removed from the
        // row.
        FirstPersonMover nextClone = _clones[_clones.Count - 1];
        _clones.RemoveAt(_clones.Count - 1);

        nextClone.SetCameraEnabled(true);
        nextClone.GetComponent<PlayerInputController>().enabled = true;
        nextClone.IsNeutral = false;
        nextClone.PlayCloneActivationAnimation();

        Singleton<CharacterTracker>.Instance.SetPlayer(nextClone);

        Singleton<ArenaLiftManager>.Instance.PushEnemiesAwayFromLift();
        Singleton<ArenaLiftManager>.Instance.SetToUpgradeRoom();

        Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceCloneActivated",  0.5f);
    }
}
