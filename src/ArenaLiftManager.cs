/*
 * Singleton that forwards lift commands and queries to the one ArenaLift and pushes enemies out of
 * the lift area.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaLiftManager : Singleton<ArenaLiftManager> {
    public ArenaLift Lift;
    public Vector3 MoveEnemiesOutOfLiftVelocity;
    public bool IsPlayerInLift() {
        return Lift.IsPlayerInLift();
    }

    public void SetToStartArea () {
        Lift.SetToStartArea();
    }
    
    public void SetToUpgradeRoom () {
        Lift.SetToUpgradeRoom();
    }

    public void SendLiftToArena() {
        Lift.GoToArena();
    }
    public void SendLiftToUpgradeRoom() {
        Lift.GoToUpgradeRoom();
    }

    public ArenaLiftPosition GetLiftTarget() {
        return Lift.GetTargetPosition();
    }

    public void PushEnemiesAwayFromLift() {
        List<Character> enemyCharacters = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();

        for (int i = 0 ; i < enemyCharacters.Count; i ++ ) {
            if (enemyCharacters[i] != null && enemyCharacters[i].IsAlive()) {
                // bounds is the collider's world-space axis-aligned box, so the test can cover
                // more space than the collider itself. The velocity is replaced outright rather
                // than added to, and null or dead entries are skipped.
                if ( Lift.ExitTrigger.GetComponent<Collider>().bounds.Contains(enemyCharacters[i].transform.position)) {
                    enemyCharacters[i].GetComponent<Rigidbody>().velocity = MoveEnemiesOutOfLiftVelocity;
                }
            }
        }        
    }
}
