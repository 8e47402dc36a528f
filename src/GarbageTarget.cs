using UnityEngine;

/// <summary>
/// Something the garbage robots can pick up: every Character (garbage once dead), a severed body
/// part, a dropped weapon. It is known to GarbageManager while enabled. Robots claim only
/// ReadyToCollect garbage; a carried piece has its physics off and drifts to where its carrier
/// holds it.
/// </summary>
public class GarbageTarget : MonoBehaviour
{
	/// <summary>
	/// Share of the remaining distance covered per second while drifting to the carrier.
	/// </summary>
	private const float DriftRate = 5f;

	public GarbageState State;

	public MechBodyPartType SortingBodyPartType;

	public WeaponType SortingWeaponType;

	private bool _isCarried;

	private bool _wasKinematic;

	private void OnEnable()
	{
		Singleton<GarbageManager>.Instance.RegisterGarbageTarget(this);
	}

	private void OnDisable()
	{
		Singleton<GarbageManager>.Instance.UnregisterGarbageTarget(this);
	}

	/// <summary>
	/// A carrier claims ready garbage, so no other robot takes it; null releases the piece with its
	/// physics as before. The state on release is the dropper's to set.
	/// </summary>
	public void SetCarrier(GarbageRobot carrier)
	{
		Rigidbody body = GetComponent<Rigidbody>();
		if (carrier != null && !_isCarried && body != null)
		{
			_wasKinematic = body.isKinematic;
			body.isKinematic = true;
		}
		else if (carrier == null && _isCarried && body != null)
		{
			body.isKinematic = _wasKinematic;
		}
		_isCarried = carrier != null;
		if (_isCarried && State == GarbageState.ReadyToCollect)
		{
			State = GarbageState.BeingCollected;
		}
	}

	/// <summary>
	/// Called each frame while carried: eases the piece toward the point.
	/// </summary>
	public void MoveTowards(Vector3 position)
	{
		transform.position = Vector3.Lerp(transform.position, position, DriftRate * Time.deltaTime);
	}
}
