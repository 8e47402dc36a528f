using UnityEngine;

/// <summary>
/// Keeps a UI element over a point in the world: each frame it moves to where the main camera
/// shows TargetTransform, raised by WorldOffset.
/// </summary>
public class FollowWorldTransform : MonoBehaviour
{
	public Vector3 WorldOffset;

	public Transform TargetTransform { get; set; }

	private void LateUpdate()
	{
		Camera mainCamera = Camera.main;
		if (TargetTransform == null || mainCamera == null)
		{
			return;
		}
		transform.position = mainCamera.WorldToScreenPoint(TargetTransform.position + WorldOffset);
	}
}
