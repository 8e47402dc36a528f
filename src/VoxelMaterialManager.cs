/*
 * Advances every configured glow pulse once per rendered frame.
 */
using UnityEngine;

public class VoxelMaterialManager : Singleton<VoxelMaterialManager>
{
	public VoxelMaterialGlowPulse[] PulsingMaterials;

	void Update()
	{
		for(int i = 0; i < PulsingMaterials.Length; i++)
		{
			PulsingMaterials[i].UpdateGlowValue();
		}
	}
}
