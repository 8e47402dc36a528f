using System;
using System.Collections.Generic;
using PicaVoxel;

/// <summary>
/// The joint between a body part and its parent part: the voxel array indices on each side that
/// touch, pairwise (PositionsInChild[i] touches PositionsInParent[i]). Baked into the prefab by
/// MechBodyPart; shared by reference between the child's ParentConnection and the parent's list.
/// </summary>
[Serializable]
public class BodyPartConnection
{
	public MechBodyPart ParentBodyPart;

	public MechBodyPart ChildBodyPart;

	public List<int> PositionsInParent = new List<int>();

	public List<int> PositionsInChild = new List<int>();

	private bool _isSevered;

	public bool HasBeenSevered()
	{
		return _isSevered;
	}

	public void MarkSevered()
	{
		_isSevered = true;
	}

	public void ClearPositions()
	{
		PositionsInParent.Clear();
		PositionsInChild.Clear();
	}

	/// <summary>
	/// Whether the child's voxel group holds a joint voxel of a joint still in place. Always false
	/// for a part with no parent or a severed joint.
	/// </summary>
	public bool AreChildPositionsConnectedToParent(List<PicaVoxelPoint> childPositions)
	{
		if (ParentBodyPart == null || _isSevered)
		{
			return false;
		}
		return containsAnyPoint(PositionsInChild, childPositions, ChildBodyPart.GetComponent<Volume>().GetCurrentFrame());
	}

	public bool ParentPositionsContainAnyPoint(List<PicaVoxelPoint> parentPositions, Frame parentFrame)
	{
		return containsAnyPoint(PositionsInParent, parentPositions, parentFrame);
	}

	/// <summary>
	/// True when every parent-side joint voxel is inactive or already cut (Value 1, waiting for its
	/// delayed removal), as MechBodyPart.AreAllChildConnectionsDestroyed counts them.
	/// </summary>
	public bool AreAllConnenctionPointsInParentDestroyed(Frame parentFrame)
	{
		for (int i = 0; i < PositionsInParent.Count; i++)
		{
			Voxel voxel = parentFrame.Voxels[PositionsInParent[i]];
			if (voxel.Active && voxel.Value != 1)
			{
				return false;
			}
		}
		return true;
	}

	private static bool containsAnyPoint(List<int> arrayIndices, List<PicaVoxelPoint> points, Frame frame)
	{
		for (int i = 0; i < points.Count; i++)
		{
			if (arrayIndices.Contains(frame.GetArrayIndex(points[i])))
			{
				return true;
			}
		}
		return false;
	}
}
