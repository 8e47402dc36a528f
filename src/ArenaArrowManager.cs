/*
 * Shows or hides groups of guide arrows that point the player toward the next place to go. Start
 * subscribes a single refresh method to six lift, skill-point and victory events, and OnDestroy
 * removes those subscriptions. Each refresh recomputes all four array groups from the lift's
 * target, the round state, whether the player is in the lift and the available skill points.
 * Because that state is read fresh on every call, the order in which the events arrive does not
 * change the result.
 */
using UnityEngine;

public class ArenaArrowManager : Singleton<ArenaArrowManager> {

	public GameObject[] TopGotoArenaArrows;
	public GameObject[] TopGotoElevatorArrows;

	public GameObject[] UpgradeRoomGoToArenaArrows;
	public GameObject[] UpgradeRoomGoToUpgradeArrows;

	public GameObject GarbageEscapeArrows;

	void Start () {
		Singleton<GlobalEventManager>.Instance.AddEventListener( "ArenaLiftArrived", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.AddEventListener( "ArenaLiftStarted", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.AddEventListener( "ArenaLiftPositionSet", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.AddEventListener( "PlayerExitedLift", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.AddEventListener( "AvailableSkillPointsChanged", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.AddEventListener( "LevelDefeated", RefreshArrowVisibility );
	}
	
	void OnDestroy () {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "ArenaLiftArrived", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "ArenaLiftStarted", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "ArenaLiftPositionSet", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "PlayerExitedLift", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "AvailableSkillPointsChanged", RefreshArrowVisibility );
		Singleton<GlobalEventManager>.Instance.RemoveEventListener( "LevelDefeated", RefreshArrowVisibility );
	}

	/// <summary>
	/// The lift target is the destination, so during a trip the arrows already reflect where the
	/// lift is heading. A target other than the three handled values leaves every group as it was.
	/// </summary>
	public void RefreshArrowVisibility() {
		ArenaLiftPosition liftPosition = Singleton<ArenaLiftManager>.Instance.GetLiftTarget();

		if ( liftPosition == ArenaLiftPosition.Arena ) {
			// After a won round the arena arrows go off, and the way back is shown only when the
			// level manager asks for a return to the elevator.
			if ( Singleton<GameFlowManager>.Instance.HasWonRound() ) {
				bool returnToElevatorAfterVictory = Singleton<LevelManager>.Instance.ShouldReturnToElevatorAfterVictory();
				SetVisible( UpgradeRoomGoToArenaArrows, false );
				SetVisible( TopGotoElevatorArrows, returnToElevatorAfterVictory );
				SetVisible( UpgradeRoomGoToUpgradeArrows, returnToElevatorAfterVictory );
				SetVisible( TopGotoArenaArrows, false );
			}
			else {
				SetVisible( UpgradeRoomGoToArenaArrows, true );
				SetVisible( TopGotoElevatorArrows, false );
				SetVisible( UpgradeRoomGoToUpgradeArrows, false );
				// Before the round is won, the top arena arrows appear only while the player
				// stands in the lift.
				SetVisible( TopGotoArenaArrows, Singleton<ArenaLiftManager>.Instance.IsPlayerInLift() );	
			}
		}
		else if ( liftPosition == ArenaLiftPosition.StartArea ) {
			SetVisible( UpgradeRoomGoToArenaArrows, false );
			SetVisible( TopGotoElevatorArrows, false );
			SetVisible( UpgradeRoomGoToUpgradeArrows, false );
			SetVisible( TopGotoArenaArrows, true );
		}
		else if ( liftPosition == ArenaLiftPosition.UpgradeRoom ) {
			// Skill points choose between the two upgrade-room groups: with 2 points the
			// go-to-upgrade arrows show and the go-to-arena arrows hide, and at 0 it is the
			// reverse.
			SetVisible( UpgradeRoomGoToArenaArrows, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints() == 0 );
			SetVisible( TopGotoElevatorArrows, Singleton<ArenaLiftManager>.Instance.IsPlayerInLift() );
			SetVisible( UpgradeRoomGoToUpgradeArrows, Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints() > 0 );
			SetVisible( TopGotoArenaArrows, false );
		}
	}	

	/// <summary>
	/// Sets every entry of the array, so the array and its entries must not be null.
	/// </summary>
	void SetVisible( GameObject[] targets, bool visible ) {
		for (int i = 0 ; i < targets.Length; i ++ ) {
			targets[i].SetActive( visible );
		}
	}
}
