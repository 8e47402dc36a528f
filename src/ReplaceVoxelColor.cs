/*
 * Recolours a voxel volume: each active voxel whose RGB lies within 0.01 per channel of the old
 * colour (alpha is ignored) is overwritten with an active voxel of the new colour, and the chunks
 * are rebuilt once, only if something changed. The component applies its editor-set colours on
 * Start.
 */
using PicaVoxel;
using UnityEngine;

public class ReplaceVoxelColor : MonoBehaviour
{
	/// <summary>
	/// Unity editor use
	/// </summary>
	public Color Old;

	/// <summary>
	/// Unity editor use
	/// </summary>
	public Color New;

	private void Start()
	{
		ReplaceColors(GetComponent<Volume>(), Old, New);
	}

	public static void ReplaceColors(Volume volume, Color oldColor, Color newColor)
	{
		Frame currentFrame = volume.GetCurrentFrame();
		// Other voxel fields keep their defaults, so a replaced voxel's value is not carried over.
		Voxel newVoxel = new Voxel
		{
			Color = newColor,
			State = VoxelState.Active
		};
		bool voxelModified = false;
		for (int x = 0; x < currentFrame.XSize; x++)
		{
			for (int y = 0; y < currentFrame.YSize; y++)
			{
				for (int z = 0; z < currentFrame.ZSize; z++)
				{
					Voxel? voxel = currentFrame.GetVoxelAtArrayPosition(x, y, z);
					if (voxel.HasValue && voxel.Value.Active)
					{
						Color voxelColor = voxel.Value.Color;
						// Replace voxel colors that match
						if (Mathf.Abs(voxelColor.r - oldColor.r) < 0.01f &&
							Mathf.Abs(voxelColor.g - oldColor.g) < 0.01f &&
							Mathf.Abs(voxelColor.b - oldColor.b) < 0.01f)
						{
							currentFrame.SetVoxelAtArrayPosition(x, y, z, newVoxel);
							voxelModified = true;
						}
					}
				}
			}
		}
		// Update graphics if any voxels have changed
		if (voxelModified)
		{
			currentFrame.UpdateAllChunks();
		}
	}

}
