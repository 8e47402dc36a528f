/*
 * Plays the ghost's forcefield speech under slowed time: Initialize attaches this object to the
 * player, starts the speech, music and slowdown, and schedules the face to turn toward the
 * forcefield and back. When the speech sequence ends, time, camera, input and colours are
 * restored, garbage collection starts, the forcefield is disabled, the conveyor speeds up, a
 * reaction line is queued, and this object destroys itself.
 */
using UnityEngine;

public class GhostLowerForcefieldCutscene : MonoBehaviour 
{
  public ISpeechAnimator GhostFaceAnimator;
  public ITweenMover GhostFaceMover;
  public ITweenHash GhostFaceMoveToForcefieldHash;
  public ITweenHash GhostFaceMoveBackHash;
  public float SlowedTimeScale = 0.01f;

  public void Initialize()
  {
    Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
    // Zeroing the local position and rotation after reparenting puts the cutscene exactly on the
    // player's origin and facing.
    transform.SetParent(playerTransform, true);
    transform.localPosition = Vector3.zero;
    transform.localEulerAngles = Vector3.zero;

    Singleton<SpeechAudioManager>.Instance.SetSpeechAnimator(SpeakerNames.Ghost, GhostFaceAnimator);
    Singleton<SpeechAudioManager>.Instance.PlaySequence("GhostLowerForcefield", 
                                                        isGlobalUnpausable: false,
                                                        delayTime: 1.0f * SlowedTimeScale);
    Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.GhostSpeechMusic);
    // The slowdown lasts 10000 seconds unless RestoreTimeScale in onGhostFinihsedTalking ends it
    // first.
    Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(SlowedTimeScale, 10000.0f);
    AmplifyColorSwapper colorSwapper = Camera.main.GetComponent<AmplifyColorSwapper>();
    if (colorSwapper != null)
    {
      colorSwapper.SwapColorToGhostBlue();
    }
    playerTransform.GetComponent<PlayerInputController>().enabled = false;
    Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("SpeechSequenceFinished", onGhostFinihsedTalking);

    Singleton<DelegateScheduler>.Instance.Schedule(rotateToForceField, 7.0f * SlowedTimeScale);
  }

  private void rotateToForceField()
  {
    Vector3 directionToForcefield = Singleton<GarbageManager>.Instance.GarbageForceField.transform.position - transform.position;
    float directionYAngle = WorldQueries.GetRotationYFromDirection(directionToForcefield);
    transform.eulerAngles = new Vector3(0.0f, directionYAngle, 0.0f);

    FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
    player.SetCameraLookAtTarget(Singleton<GarbageManager>.Instance.GarbageForceField.transform);
    // Scales camera turning up by the inverse of the slowdown, 100 for 0.01;
    // onGhostFinihsedTalking sets it back to 1.
    player.SetCameraLookAtSpeedMultiplier(1.0f / SlowedTimeScale);

    // The target stops 10 units short of the forcefield and 5 units higher: for a forcefield 30
    // units away, the face travels 20 units toward it and rises 5. Distance and direction are
    // measured from this object, not from the mover.
    GhostFaceMover.MoveTo(GhostFaceMover.transform.position +
                          (directionToForcefield.magnitude - 10.0f) * directionToForcefield.normalized +
                          new Vector3(0.0f, 5.0f, 0.0f),
                          GhostFaceMoveToForcefieldHash);

    Singleton<DelegateScheduler>.Instance.Schedule(moveHeadBack, 5.0f * SlowedTimeScale);
  }

  private void moveHeadBack()
  {
    GhostFaceMover.MoveTo(Vector3.zero, GhostFaceMoveBackHash);
  }

  private void onGhostFinihsedTalking()
  {
    Singleton<TimeManager>.Instance.RestoreTimeScale();

    FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
    player.ClearCameraLookAtTarget();
    player.SetCameraLookAtSpeedMultiplier(1.0f);
    Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
    playerTransform.GetComponent<PlayerInputController>().enabled = true;
    Singleton<GarbageManager>.Instance.StartGarbageCollection();
    AmplifyColorSwapper colorSwapper = Camera.main.GetComponent<AmplifyColorSwapper>();
    if (colorSwapper != null)
    {
      colorSwapper.SwapColorToArena();
    }
    Singleton<GarbageManager>.Instance.DisableGarbageForcefield();

    Singleton<GarbageManager>.Instance.SetGarbageConveyorBeltSpeedMultiplier(3.0f);

    Singleton<SpeechAudioManager>.Instance.PlaySequence("GhostLowerForcefieldReaction", isGlobalUnpausable: true, delayTime: 8.0f);

    GameObject.Destroy(gameObject);
  }
}
