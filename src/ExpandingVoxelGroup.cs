/*
 * Grows one region of voxels inside a frame, in competition with the other groups in the same
 * list. Each group keeps a queue of candidate neighbours, claims the oldest one that no group owns
 * yet, and queues that voxel's active neighbours whose value is not 1. A claimed voxel that
 * borders another group's voxel is recorded as next to a neighbour. Ownership is keyed by the
 * frame's linear array index, so every group must use the same frame.
 */
using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;

public class ExpandingVoxelGroup
{
	/// <summary>
	/// Voxels this group has claimed, keyed by array index; other groups query it through
	/// HasVoxelAtArrayIndex.
	/// </summary>
	private Dictionary<int, PicaVoxelPoint> _positionsExpandedTo;
	private List<PicaVoxelPoint> _positionsToExpandTo;
	private List<PicaVoxelPoint> _positionsNextToNeigbour;
	/// <summary>
	/// Mirrors the keys of _positionsToExpandTo for quick duplicate checks;
	/// PopRandomPositionToExpandTo and addExpansionPositionAt keep the two in step.
	/// </summary>
	private Dictionary<int, bool> _positionsToExpandToDict;
	private Frame _currentFrame;

	public ExpandingVoxelGroup(Frame frame)
	{
		_currentFrame = frame;
		_positionsExpandedTo = new Dictionary<int, PicaVoxelPoint>();
		_positionsToExpandTo = new List<PicaVoxelPoint>();
		_positionsNextToNeigbour = new List<PicaVoxelPoint>();
		_positionsToExpandToDict = new Dictionary<int, bool>();
	}

	public List<PicaVoxelPoint> GetPositionsExpandedTo()
	{
		// Returns a copy, so callers can change it freely; GetPositionsNextToNeighbours returns
		// the live list instead.
		return new List<PicaVoxelPoint>(_positionsExpandedTo.Values);
	}

	public List<PicaVoxelPoint> GetPositionsNextToNeighbours()
	{
		return _positionsNextToNeigbour;
	}

	public bool TryExpandToRandomPosition(List<ExpandingVoxelGroup> expandingGroups)
	{
		PicaVoxelPoint voxelPosition = PopRandomPositionToExpandTo(expandingGroups);
		// Null means the queue ran dry, because every remaining candidate was already claimed by
		// some group.
		if (voxelPosition != null)
		{
			ExpandToPosition(voxelPosition, expandingGroups);
			return true;
		}
		return false;
	}

	public PicaVoxelPoint PopRandomPositionToExpandTo(List<ExpandingVoxelGroup> expandingGroups)
	{
		while (_positionsToExpandTo.Count > 0)
		{
			// Take the first position and remove it from the list
			int firstIndex = 0;
			// Taking from the front means candidates are tried in the order they were queued, and
			// any claimed meanwhile by another group are discarded until a free one turns up.
			PicaVoxelPoint position = _positionsToExpandTo[firstIndex];
			int arrayIndex = _currentFrame.GetArrayIndex(position);
			_positionsToExpandTo.RemoveAt(firstIndex);
			_positionsToExpandToDict.Remove(arrayIndex);
			if (!hasAnyGroupExpandedTo(arrayIndex, expandingGroups))
			{
				return position;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns whether any of the given groups has expanded to the given array index
	/// </summary>
	private bool hasAnyGroupExpandedTo(int arrayIndex, List<ExpandingVoxelGroup> expandingGroups)
	{
		for (int i = 0; i < expandingGroups.Count; i++)
		{
			if (expandingGroups[i].HasVoxelAtArrayIndex(arrayIndex))
			{
				return true;
			}
		}
		return false;
	}

	public int GetPositionsToExpandToCount()
	{
		return _positionsToExpandTo.Count;
	}

	public void ExpandToPosition(PicaVoxelPoint voxelPosition, List<ExpandingVoxelGroup> expandingGroups)
	{
		// Add this voxel position to our list of voxels expanded to
		int arrayIndex = _currentFrame.GetArrayIndex(voxelPosition.X, voxelPosition.Y, voxelPosition.Z);
		_positionsExpandedTo[arrayIndex] = voxelPosition;

		// Add expansion positions around this one
		addExpansionPositionAround(voxelPosition, expandingGroups);
	}

	public bool HasVoxelAtArrayIndex(int arrayIndex)
	{
		return _positionsExpandedTo.ContainsKey(arrayIndex);
	}

	public bool HasPositionToExpandTo(int arrayPosition)
	{
		return _positionsToExpandToDict.ContainsKey(arrayPosition);
	}

	public Vector3 GetWorldPositionCenter()
	{
		PicaVoxelPoint center = new PicaVoxelPoint(0, 0, 0);
		foreach (PicaVoxelPoint position in _positionsExpandedTo.Values)
		{
			center.X += position.X;
			center.Y += position.Y;
			center.Z += position.Z;
		}
		return Vector3.zero;
	}

	private void addExpansionPositionAround(PicaVoxelPoint closestPoint, List<ExpandingVoxelGroup> expandingGroups)
	{
		bool bumpedIntoNeighbourGroup = false;
		addExpansionPositionAt(closestPoint, expandingGroups, 1, 0, 0, ref bumpedIntoNeighbourGroup);
		addExpansionPositionAt(closestPoint, expandingGroups, -1, 0, 0, ref bumpedIntoNeighbourGroup);
		addExpansionPositionAt(closestPoint, expandingGroups, 0, 1, 0, ref bumpedIntoNeighbourGroup);
		addExpansionPositionAt(closestPoint, expandingGroups, 0, -1, 0, ref bumpedIntoNeighbourGroup);
		addExpansionPositionAt(closestPoint, expandingGroups, 0, 0, 1, ref bumpedIntoNeighbourGroup);
		addExpansionPositionAt(closestPoint, expandingGroups, 0, 0, -1, ref bumpedIntoNeighbourGroup);
		// The point is recorded once, even if several of its six neighbours belong to other
		// groups.
		if (bumpedIntoNeighbourGroup)
		{
			_positionsNextToNeigbour.Add(closestPoint);
		}
	}

	private void addExpansionPositionAt(PicaVoxelPoint closestPoint, List<ExpandingVoxelGroup> expandingGroups, int xOffset, int yOffset, int zOffset, ref bool bumpedIntoNeighbourGroup)
	{
		int x = closestPoint.X + xOffset;
		int y = closestPoint.Y + yOffset;
		int z = closestPoint.Z + zOffset;
		// A neighbour outside the frame has no voxel, and its index would alias another row's.
		if (_currentFrame.GetVoxelAtArrayPosition(x, y, z) == null)
		{
			return;
		}
		int arrayIndex = _currentFrame.GetArrayIndex(x, y, z);
		if (HasPositionToExpandTo(arrayIndex))
		{
			// Ignore already being considered for expansion
			return;
		}
		for (int i = 0; i < expandingGroups.Count; i++)
		{
			if (expandingGroups[i].HasVoxelAtArrayIndex(arrayIndex))
			{
				// A neighbour this group already owns ends the check quietly; only another group's
				// voxel flags a boundary.
				if (expandingGroups[i] != this)
				{
					bumpedIntoNeighbourGroup = true;
				}
				return;
			}
		}
		Voxel? voxel = _currentFrame.GetVoxelAtArrayPosition(x, y, z);
		if (voxel != null)
		{
			if (voxel.Value.Active)
			{
				// Voxels with value 1 are never claimed, so they act as walls between regions.
				if (voxel.Value.Value != 1)
				{
					_positionsToExpandTo.Add(new PicaVoxelPoint(x, y, z));
					_positionsToExpandToDict[arrayIndex] = true;
				}
			}
		}
	}
}
