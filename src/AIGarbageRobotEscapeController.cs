/*
 * Steers the robots in the garbage-bot escape cutscene. One primary chaser flies to the player and
 * grabs them. It then follows the scene's travel waypoints, and after a hideout building spawns it
 * follows that building's waypoints until they run out and the player is dropped. The other robots
 * trail the player at their own offsets. Global events link the group: a pickup makes every
 * assigned robot speed up toward MaxMoveSpeed, and the player entering the hideout shaft stops
 * them. AssignTarget must run before Update, because Update reads the garbage target.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIGarbageRobotEscapeController : AIController {
	
	public Vector3 TargetOffset;
	public float HorzinotalCursorMovementPerRelativeRotation;
	public float VerticalCursorMovementPerRelativeRotation;
	public float RunForwardUntilRange = 1;
	public float WaitAfterPickingUpGarbage;
    public float MaxMoveSpeed;
    public float MoveSpeedIncreasePerSecond;
	
	GarbageRobot _garbageRobot;
	GarbageTarget _garbageTarget;
	bool _isPrimaryPlayerChaser;
	bool _isCarryingPlayer;
	Vector3 _nonPrimaryTargetOffset;
	Transform _waypointMoveTarget;
	HideoutBuilding _hideoutTarget;
	bool _hasDispatchedArrivedAmongBuildingsEvent;
    bool _hasDispatchedArrivedAtHideout;
    bool _hasAnyonePickedUpPlayer;
    bool _hasBeenDisabled;
	
	void OnEnable() {
		_garbageRobot = GetComponent<GarbageRobot>();
	}
	
	/// <summary>
	/// These listeners are removed in OnDestroy. The hideout-spawn listener is added later, only by
	/// the primary chaser at pickup.
	/// </summary>
	public void AssignTarget(GarbageTarget garbageTarget, bool isPrimaryPlayerChaser, Vector3 nonPrimaryOffset) {
		_isPrimaryPlayerChaser = isPrimaryPlayerChaser;
		_nonPrimaryTargetOffset = nonPrimaryOffset;
		_garbageTarget = garbageTarget;
		_garbageRobot.SetTargetMovePosition(_garbageTarget.transform.position + TargetOffset, onMoveArrived);
        Singleton<GlobalEventManager>.Instance.AddEventListener("EscapeBotPickedUpPlayer", onAnyonePickedUpPlayer);
        Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerEnteredHideoutShaft", onPlayerEnteredHideoutShaft);
    }

	public void OnDestroy() {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("EscapeBotPickedUpPlayer", onAnyonePickedUpPlayer);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("PlayerEnteredHideoutShaft", onPlayerEnteredHideoutShaft);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<HideoutBuilding>("HideoutBuildingSpawned", onHideoutBuildingSpawned);
    }
	
	/// <summary>
	/// Called on a surviving robot from OnDeath. From the next Update on, it heads for the player
	/// or waypoints instead of its trailing offset.
	/// </summary>
	void MakePrimaryChaser() {
		_isPrimaryPlayerChaser = true;
	}
	
	void onMoveArrived() {
		if (_isPrimaryPlayerChaser) {
			GarbageBotEscapeScene garbageBotEscapeScene = Singleton<CutSceneManager>.Instance.GetGarbageBotEscapeScene();
			if (!_isCarryingPlayer) {
				// The first arrival is at the player. The robot attaches the player, marks their
				// mover as grabbed, starts on the scene's waypoints, notifies the other robots,
				// and starts listening for the hideout.
				_isCarryingPlayer = true;
				_garbageRobot.PickUpGarbageTarget(_garbageTarget);
				_garbageRobot.CollectParticleSystem.Play();
				_garbageTarget.GetComponent<FirstPersonMover>().SetGrabbedByGarbageBot();
				_waypointMoveTarget = garbageBotEscapeScene.GetCurrentTravelTarget();
	            Singleton<GlobalEventManager>.Instance.Dispatch("EscapeBotPickedUpPlayer");
                Singleton<GlobalEventManager>.Instance.AddEventListener<HideoutBuilding>("HideoutBuildingSpawned", onHideoutBuildingSpawned);
            }
			// Once a hideout exists, each arrival advances its waypoints. A null waypoint ends the
			// path, so the player is released and the scene is told. The entrance callback fires
			// only on the first such arrival.
			if (_hideoutTarget != null) {
				_hideoutTarget.AdvanceToNextTravelTarget();
				_waypointMoveTarget = _hideoutTarget.GetCurrentTravelTarget();
				if (_waypointMoveTarget == null) {
					_garbageTarget.GetComponent<FirstPersonMover>().UnSetGrabbedByGarbageBot();
					_garbageRobot.DropAllGarbage(GarbageState.NotGarbage);
					garbageBotEscapeScene.OnGarbageRobotDroppedPlayer();
				}
				if (!_hasDispatchedArrivedAtHideout) {
					_hasDispatchedArrivedAtHideout = true;
					garbageBotEscapeScene.OnGarbageRobotArrivedAtHideoutEntrance();
				}
			} else {
				// Before a hideout spawns, arrivals step through the scene's waypoints. Running
				// out triggers the among-buildings event once, and after that Update sets no new
				// move target until a hideout appears.
				garbageBotEscapeScene.AdvanceToNextTravelTarget();
				_waypointMoveTarget = garbageBotEscapeScene.GetCurrentTravelTarget();
				if (_waypointMoveTarget == null && !_hasDispatchedArrivedAmongBuildingsEvent) {
					_hasDispatchedArrivedAmongBuildingsEvent = true;
					garbageBotEscapeScene.OnGarbageRobotArrivedAmongSpeedingBuildings();
				}
			}
		}
	}
	
	void onHideoutBuildingSpawned(HideoutBuilding hideoutBuilding) {
		_hideoutTarget = hideoutBuilding;
		_waypointMoveTarget = _hideoutTarget.GetCurrentTravelTarget();
	}
	
	public GarbageTarget GetGarbageTarget() {
		return _garbageTarget;
	}
	
	public override void OnDeath() {
		base.OnDeath();
		if (_isPrimaryPlayerChaser) {
			List<Character> garbageBots = Singleton<CharacterTracker>.Instance.GetAllLivingCharactersOfType(EnemyType.EscapeGarbageRobot);
			if (garbageBots.Count > 0) {
				// When the primary chaser dies, leadership passes to the first living escape robot
				// from the tracker list; if none is alive, no one is promoted.
				garbageBots[0].GetComponent<AIGarbageRobotEscapeController>().MakePrimaryChaser();
			}
		}
	}
	
	void Update() {
        if (_hasBeenDisabled) {
            return;
        }

        // Speed rises linearly after any pickup and is clamped at the maximum; at 2 per second,
        // going from 10 to 14 takes 2 seconds.
        if (_hasAnyonePickedUpPlayer && _garbageRobot.MaxSpeed < MaxMoveSpeed) {
            _garbageRobot.MaxSpeed += MoveSpeedIncreasePerSecond * Time.deltaTime;
            if (_garbageRobot.MaxSpeed > MaxMoveSpeed) {
                _garbageRobot.MaxSpeed = MaxMoveSpeed;
            }
        }
		
		if (_isPrimaryPlayerChaser) {
			if (_isCarryingPlayer && _garbageTarget != null) {
				_garbageRobot.SetCenterGarbageEnabled(!_garbageTarget.GetComponent<FirstPersonMover>().IsAimingBow());
			}
			// The move target is refreshed every frame so it follows moving waypoints or the
			// moving player.
			if (_waypointMoveTarget != null) {
				_garbageRobot.SetTargetMovePosition(_waypointMoveTarget.transform.position, onMoveArrived);
		    } else if (!_isCarryingPlayer) {
				_garbageRobot.SetTargetMovePosition(_garbageTarget.transform.position + TargetOffset, onMoveArrived);
			}
		} else {
			_garbageRobot.SetTargetMovePosition(_garbageTarget.transform.position + TargetOffset + _nonPrimaryTargetOffset, onMoveArrived);
		}
	}

    void onAnyonePickedUpPlayer() {
        _hasAnyonePickedUpPlayer = true;
    }

    void onPlayerEnteredHideoutShaft() {
        // From now on Update returns early, so no more move targets or speed changes are applied.
        _hasBeenDisabled = true;
        _garbageRobot.StopMoving();
        GetComponent<EnemySpeaker>().enabled = false;
    }
}
