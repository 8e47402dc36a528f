/*
 * Queues enemy AI controllers that have been switched off so they can all be switched back on
 * together. Controllers are disabled when they spawn or through DeactivateEnemyAI. ActivateEnemyAI
 * re-enables every queued controller that is not waiting on a trigger and then empties the queue.
 * A destroyed controller removes itself through OnAIControllerDestroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIManager : Singleton<AIManager> {

    List<AIController> _disabledAIControllers;

    public override void Awake() {
        base.Awake();
        _disabledAIControllers = new List<AIController>();
    }

	public void OnEnemySpawnedWhileCombatActive(Transform spawnedEnemy) {
		AIController aiController = spawnedEnemy.GetComponent<AIController>();
		if (aiController != null) {
			// The controller is disabled and queued first. It is switched back on at once only
			// when the lift is at the arena, but it stays queued either way.
			aiController.enabled = false;
			_disabledAIControllers.Add(aiController);

			// prevents distant spawned baddies from slowly approaching in a way they never would because the arena lift was down.
			if (Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.Arena) {
				aiController.enabled = true;
			}
		}
	}

	public void OnEnemySpawnedFromSpawnPoint(Transform spawnedEnemy, SpawnPoint spawnPoint) {
		AIController aiController = spawnedEnemy.GetComponent<AIController>();
		if (aiController != null) {
			aiController.enabled = false;
			_disabledAIControllers.Add(aiController);
			// Trigger-bound enemies are flagged, so ActivateEnemyAI skips them, and the trigger is
			// given their controller.
			if (spawnPoint.ActivationTrigger != null) {
				spawnPoint.ActivationTrigger.AddControllerToActivate(aiController);
				aiController.SetWaitingOnTrigger(true);
			}
		}
	}

	public void DeactivateEnemyAI() {
		List<Character> enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
		for (int i=0; i<enemies.Count; i++) {
			AIController aiController = enemies[i].GetComponent<AIController>();
			if (aiController != null) {
				aiController.enabled = false;
				_disabledAIControllers.Add(aiController);
			}
		}
	}

	public void ActivateEnemyAI() {
        for (int i=0; i<_disabledAIControllers.Count; i++) {
			// The null check skips controllers Unity has already destroyed. Skipped trigger-bound
			// controllers are still dropped from the queue by Clear.
			if (_disabledAIControllers[i] != null && !_disabledAIControllers[i].IsWaitingOnTrigger()) {
				_disabledAIControllers[i].enabled = true;
			}
		}
        _disabledAIControllers.Clear();
    }

	public void OnAIControllerDestroyed(AIController aiController) {
		if (_disabledAIControllers.Contains(aiController)) {
			_disabledAIControllers.Remove(aiController);
		}
	}
}
