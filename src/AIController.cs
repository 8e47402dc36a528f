/*
 * Base for enemy AI controllers; holds the trigger-wait flag AIManager reads and unregisters from
 * AIManager when destroyed.
 */
using UnityEngine;

public class AIController : MonoBehaviour {

	protected bool _isWaitingOnTrigger;

	public void SetWaitingOnTrigger(bool value) {
		_isWaitingOnTrigger = value;
	}

	public bool IsWaitingOnTrigger() {
		return _isWaitingOnTrigger;
	}

	protected virtual void OnDestroy() {
		Singleton<AIManager>.Instance.OnAIControllerDestroyed(this);
	}

	public virtual void OnDeath() {
	}
}
