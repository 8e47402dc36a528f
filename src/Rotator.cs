using UnityEngine;

/// <summary>
/// Spins its object by RotationSpeed (degrees per second about each local axis).
/// </summary>
public class Rotator : MonoBehaviour
{
	public Vector3 RotationSpeed;

	public void SetRotationSpeed(Vector3 rotationSpeed)
	{
		RotationSpeed = rotationSpeed;
	}

	private void Update()
	{
		transform.Rotate(RotationSpeed * Time.deltaTime);
	}
}
