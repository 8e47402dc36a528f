using UnityEngine;

/// <summary>
/// Scrolls the texture of its renderer's material by ScrollSpeed (texture widths per second),
/// times a multiplier, so a belt looks as if it moves.
/// </summary>
public class ScrollMaterial : MonoBehaviour
{
	public Vector2 ScrollSpeed;

	private float _speedMultiplier = 1f;

	private Vector2 _offset;

	public void SetSpeedMultiplier(float speedMultiplier)
	{
		_speedMultiplier = speedMultiplier;
	}

	private void Update()
	{
		_offset += ScrollSpeed * _speedMultiplier * Time.deltaTime;
		GetComponent<Renderer>().sharedMaterial.mainTextureOffset = _offset;
	}
}
