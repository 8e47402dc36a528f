using UnityEngine;

/// <summary>
/// An arrow on the floor, drawn glowing or dark.
/// </summary>
public class GroundArrow : MonoBehaviour
{
	public Material ActiveMaterial;

	public Material InactiveMaterial;

	public void SetActiveMaterial(bool active)
	{
		GetComponent<Renderer>().sharedMaterial = active ? ActiveMaterial : InactiveMaterial;
	}
}
