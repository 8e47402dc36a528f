/*
 * Moves the arena lift between three stops and keeps the player, the wall colliders, the lighting,
 * the sounds and the global events in step with it. Movement is tweened on a separate proxy
 * transform, and FixedUpdate copies the proxy's position onto the lift each physics step.
 * GoToArena and GoToUpgradeRoom animate a trip and schedule timed side effects, while
 * SetToStartArea and SetToUpgradeRoom jump there at once. _targetPosition holds the destination
 * from the moment a trip starts. _isPlayerInLift is set by the enter trigger and cleared by the
 * exit trigger, by the PlayerKilled event or by a jump.
 */
using UnityEngine;

public class ArenaLift : MonoBehaviour {
	public Transform UpPosition;
	public Transform UpgradeRoomPosition;
	public Transform StartPosition;

	/// <summary>
	/// Shadow strengths applied at the arena stop and at the two underground stops.
	/// </summary>
	public float ArenaSunShadowStrength;
	public float UndergroundSunShadowStrength;

    public ITweenHash MoveUpHash;
	public ITweenHash MoveUpFromStartHash;    
    public ITweenHash MoveDownHash;
    
    public Transform WallColliders;

    public ArenaLiftExitTrigger ExitTrigger;

	public Transform TweenProxy;

    ArenaLiftPosition _targetPosition;
    WorldAudioSource _liftHumAudio;
    bool _isPlayerInLift;

	void Start () {
        Singleton<GlobalEventManager>.Instance.AddEventListener( "PlayerKilled", OnPlayerExitedLift );
	}

	void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "PlayerKilled", OnPlayerExitedLift );
	}

    void FixedUpdate () {
		// With no proxy assigned, the lift is never moved.
		if ( TweenProxy != null ) {			
			transform.position = TweenProxy.position;
		}
	}

    public void SetToStartArea () {        
		// Stopping the tweens first keeps a running trip from pulling the proxy away from the
		// position set next.
		TweenProxy.GetComponent<ITweenMover>().StopAllTweens();
		TweenProxy.position = StartPosition.position;
        _targetPosition = ArenaLiftPosition.StartArea;
        Singleton<ArenaLightManager>.Instance.SetShadowStrengthTo( UndergroundSunShadowStrength );
        _isPlayerInLift = false;
		// The walls go off because no trip is running after a jump.
		WallColliders.gameObject.SetActive( false );
        Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftPositionSet" );
    }

    public void SetToUpgradeRoom () {        
		TweenProxy.GetComponent<ITweenMover>().StopAllTweens();
		TweenProxy.position = UpgradeRoomPosition.position;
        _targetPosition = ArenaLiftPosition.UpgradeRoom;
        Singleton<ArenaLightManager>.Instance.SetShadowStrengthTo( UndergroundSunShadowStrength );
        _isPlayerInLift = false;
		WallColliders.gameObject.SetActive( false );
        Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftPositionSet" );
    }

    public ArenaLiftPosition GetTargetPosition() {
        return _targetPosition;
    }

    public void GoToUpgradeRoom() {
        // Asking for the current target again does nothing, even in the middle of a trip.
        if ( _targetPosition == ArenaLiftPosition.UpgradeRoom ) {
            return;
        }
        moveLiftToPosition( UpgradeRoomPosition.position, UndergroundSunShadowStrength, MoveDownHash );		
        _targetPosition = ArenaLiftPosition.UpgradeRoom;
        Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftStartedDown" );
        Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftStarted" );
    }

    public void GoToArena() {
        if ( _targetPosition == ArenaLiftPosition.Arena ) {
            return;
        }
        // Leaving the start area uses its own tween; _targetPosition still holds the stop being
        // left at this point because it is only updated after the trip is set up.
        ITweenHash moveHash = _targetPosition == ArenaLiftPosition.StartArea ? MoveUpFromStartHash : MoveUpHash;

        moveLiftToPosition( UpPosition.position, ArenaSunShadowStrength, moveHash );		
        _targetPosition = ArenaLiftPosition.Arena;
        Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftStartedUp" );
        Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftStarted" );            
    }

	void moveLiftToPosition (Vector3 targetPosition, float sunShadowStrength, ITweenHash moveHash) {      
		WallColliders.gameObject.SetActive( true );
		Singleton<AudioManager>.Instance.PlayClipAtTransform( Singleton<AudioLibrary>.Instance.LiftStarted, transform, 0f, false, 1 );
		_liftHumAudio = Singleton<AudioManager>.Instance.PlayClipAtTransform( Singleton<AudioLibrary>.Instance.LiftTravel, transform, 0f, false, 1 );
		// The delays derive from the tween duration. With TimeToTravel 4, the arrival sound is
		// scheduled at 3.7, the halfway event at 2 and the wall removal at 3, all before the
		// trip's nominal end at 4.
		Singleton<DelegateScheduler>.Instance.Schedule( playLiftArrivedSound, moveHash.TimeToTravel - 0.3f);
		Singleton<DelegateScheduler>.Instance.Schedule( dispatchHalfwayPointEvent, moveHash.TimeToTravel / 2 );
		Singleton<DelegateScheduler>.Instance.Schedule( stopRestrictingPlayer, (moveHash.TimeToTravel * 0.75f));

		// onMoveFinished is the completion callback handed to the tween.
		TweenProxy.GetComponent<ITweenMover>().MoveTo( targetPosition, moveHash, onMoveFinished );

		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		// Parenting the player to the lift while keeping world position carries them along. Pitch
		// and roll are cleared so only the yaw survives.
		player.transform.SetParent( transform, true );
        player.transform.eulerAngles = new Vector3( 0, player.transform.eulerAngles.y, 0);

		Singleton<ArenaLightManager>.Instance.TweenArenaShadowStrengthTo( sunShadowStrength, moveHash );				
	}

	void dispatchHalfwayPointEvent() {
		Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftPassedHalfwayPoint" );
	}

	void stopRestrictingPlayer() {
		WallColliders.gameObject.SetActive( false );
	}

	void playLiftArrivedSound() {
		Singleton<AudioManager>.Instance.PlayClipGlobal( Singleton<AudioLibrary>.Instance.LiftArrived, 0);
		// The hum is stopped only if its object is still active, and the reference is dropped so
		// the next trip starts a fresh one.
		if ( _liftHumAudio != null && _liftHumAudio.gameObject.activeSelf ) {
			_liftHumAudio.StopPlaying();
			_liftHumAudio = null;
		}
	}

	void onMoveFinished() {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		// On arrival the player is returned to the world root, and GameFlowManager is told before
		// any ArenaLiftArrived listener runs.
		player.transform.SetParent( Singleton<WorldRoot>.Instance.transform, true );
        player.transform.eulerAngles = new Vector3( 0, player.transform.eulerAngles.y, 0);
		Singleton<GameFlowManager>.Instance.OnLiftArrived();
        Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftArrived" );
		// ArenaLiftArrivedAtArena is sent only for arrivals at the arena.
		if ( _targetPosition == ArenaLiftPosition.Arena ) {
			Singleton<GlobalEventManager>.Instance.Dispatch( "ArenaLiftArrivedAtArena" );
		}
	}

    public void OnPlayerEnteredLift() {        
        // The guard means repeated trigger entries call GameFlowManager only once until the player
        // exits.
        if ( _isPlayerInLift ) {
            return;
        }
        _isPlayerInLift = true;
        Singleton<GameFlowManager>.Instance.OnPlayerEnteredLift();
    }

    /// <summary>
    /// This method is also subscribed to PlayerKilled, so a death counts as leaving the lift.
    /// </summary>
    public void OnPlayerExitedLift() {
		_isPlayerInLift = false;
        Singleton<GlobalEventManager>.Instance.Dispatch( "PlayerExitedLift" );
    }

    public bool IsPlayerInLift() {
        return _isPlayerInLift;
    }
}
