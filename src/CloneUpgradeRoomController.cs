using UnityEngine;

/// <summary>
/// Drives a spare clone while it waits in the upgrade room without input of its own: it turns to
/// face the player. It removes itself once the clone is activated (no longer neutral) or dies.
/// </summary>
public class CloneUpgradeRoomController : MonoBehaviour
{
	/// <summary>
	/// Cursor movement per degree between the clone's facing and the player.
	/// </summary>
	private const float CursorMovementPerRelativeRotation = 0.02f;

	private Character _clone;

	private void Awake()
	{
		_clone = GetComponent<Character>();
	}

	private void Update()
	{
		if (!_clone.IsNeutral || !_clone.IsAlive())
		{
			Destroy(this);
			return;
		}
		Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		if (playerTransform == null)
		{
			return;
		}
		float rotationYToPlayer = WorldQueries.GetRotationYFromDirection(playerTransform.position - transform.position);
		_clone.SetHorizontalCursorMovement(Mathf.DeltaAngle(transform.eulerAngles.y, rotationYToPlayer) * CursorMovementPerRelativeRotation);
	}
}
