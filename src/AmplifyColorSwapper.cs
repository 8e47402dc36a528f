/*
 * Switches the lookup texture on the AmplifyColorBase component of this object to one of three
 * assigned textures, with one method per texture.
 */
using UnityEngine;

public class AmplifyColorSwapper : MonoBehaviour
{
	public Texture2D ArenaTexture;
	public Texture2D GhostBlueTexture;
	public Texture2D TimeSlowedTexture;

	public void SwapColorToArena()
	{
		GetComponent<AmplifyColorBase>().LutTexture = ArenaTexture;
	}

	public void SwapColorToGhostBlue()
	{
		GetComponent<AmplifyColorBase>().LutTexture = GhostBlueTexture;
	}

	public void SwapColorToTimeSlowed()
	{
		GetComponent<AmplifyColorBase>().LutTexture = TimeSlowedTexture;
	}
}
