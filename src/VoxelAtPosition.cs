/*
 * Voxel data paired with its array and world positions; CompareWorldYAsc sorts these records from
 * lowest to highest original world height, and equal heights compare as 0.
 */
using PicaVoxel;
using UnityEngine;

public class VoxelAtPosition
{
	// Info about the voxel
	public Voxel Voxel;
	public Vector3 LocalWorldPosition;
	public Vector3 OriginalGlobalWorldPosition;
	public PicaVoxelPoint ArrayPosition;

	public static int CompareWorldYAsc(VoxelAtPosition v1, VoxelAtPosition v2)
	{
		if (v2.OriginalGlobalWorldPosition.y > v1.OriginalGlobalWorldPosition.y)
		{
			return -1;
		}
		else if (v2.OriginalGlobalWorldPosition.y < v1.OriginalGlobalWorldPosition.y)
		{
			return 1;
		}
		return 0;
	}
}
