using UnityEngine;

/// <summary>
/// A walking mortar driven by its AI through the Character input flags: it turns by cursor
/// movement, walks and strafes at MaxSpeed, and fires one shell per attack key press from FirePoint
/// along FirePoint.forward at the velocity its AI set. Its Head (carrying FirePoint) turns
/// relative to the body.
/// </summary>
public class MortarWalker : Walker
{
	public Transform Head;

	public Transform FirePoint;

	public float CursorRotationSpeed = 1f;

	private float _projectileVelocity;

	protected override void Update()
	{
		base.Update();
		if (!IsAlive())
		{
			return;
		}
		transform.localEulerAngles += new Vector3(0f, _horizontalCursorMovement * CursorRotationSpeed, 0f);

		Vector3 moveDirection = Vector3.zero;
		if (_upKeyDown)
		{
			moveDirection += transform.forward;
		}
		else if (_downKeyDown)
		{
			moveDirection -= transform.forward;
		}
		if (_rightKeyDown)
		{
			moveDirection += transform.right;
		}
		else if (_leftKeyDown)
		{
			moveDirection -= transform.right;
		}
		transform.position += moveDirection.normalized * MaxSpeed * Time.deltaTime;

		if (_attackKeyDown)
		{
			// One shell per press: the key is cleared here, the AI sets it again for the next shot.
			_attackKeyDown = false;
			fireMortar();
		}

		_upKeyDown = false;
		_downKeyDown = false;
		_leftKeyDown = false;
		_rightKeyDown = false;
		_horizontalCursorMovement = 0f;
	}

	private void fireMortar()
	{
		MortarProjectile shell = Singleton<ProjectileManager>.Instance.CreateMortarProjectile(this);
		shell.transform.position = GetFirePosition();
		shell.GetComponent<Rigidbody>().velocity = GetFireDirection() * _projectileVelocity;
		Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.MortarFire, FirePoint, 0f);
	}

	/// <summary>
	/// Sets the head's yaw relative to the body, in degrees (positive turns right).
	/// </summary>
	public void RotateHeadTowards(float relativeYaw)
	{
		Vector3 headAngles = Head.localEulerAngles;
		Head.localEulerAngles = new Vector3(headAngles.x, relativeYaw, headAngles.z);
	}

	public void SetProjectileVelocity(float velocity)
	{
		_projectileVelocity = velocity;
	}

	public Vector3 GetFirePosition()
	{
		return FirePoint.position;
	}

	public Vector3 GetFireDirection()
	{
		return FirePoint.forward;
	}
}
