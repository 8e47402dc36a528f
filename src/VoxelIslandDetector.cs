/*
 * Splits the solid voxels around damage into connected islands. PopulateConnectedGroupsAround
 * flood-fills from the six neighbours of each damaged position, treats inactive voxels and voxels
 * of value 1 as gaps, and merges two groups when a fill reaches a voxel already in another. Setup
 * must be called first, and PopulateConnectedGroupsAround before the getters, which read the lists
 * it creates.
 */
using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;

public class VoxelIslandDetector
{
	// Results are returned in this list
	private List<List<PicaVoxelPoint>> _allGroups;

	public Frame _voxelFrame;

	/// <summary>
	/// Map of a linear array index of a position in a voxel frame
	/// to the group that position is found in.  
	/// </summary>
	public Dictionary<int, List<PicaVoxelPoint>> _connectedGroups;

	public void Setup(Frame frame)
	{
		_voxelFrame = frame;
	}


	public bool AreAllVoxelsConnected()
	{
		// Zero groups, which happens when nothing solid surrounds the damage, also counts as
		// connected.
		return _allGroups.Count <= 1;
	}

	/// <summary>
	/// Gets a list of the positions that are connected with each other
	/// </summary>
	public List<List<PicaVoxelPoint>> GetConnectedGroups()
	{
		return _allGroups;
	}

	/// <summary>
	/// recursionsLeft bounds the fill depth: with 3, the neighbours get 2, theirs get 1, and the
	/// next step returns at 0, so the fill reaches two voxels out. The default of -1 only decreases
	/// and never hits 0, so the fill is then unbounded.
	/// </summary>
	public void PopulateConnectedGroupsAround(List<PicaVoxelPoint> damagedVoxelPositions, int recursionsLeft = -1)
	{
		if (_connectedGroups == null)
		{
			_connectedGroups = new Dictionary<int, List<PicaVoxelPoint>>();
			_allGroups = new List<List<PicaVoxelPoint>>();
		}
		else
		{
			_connectedGroups.Clear();
			_allGroups.Clear();
		}
		for (int i = 0; i < damagedVoxelPositions.Count; i++)
		{
			int x = damagedVoxelPositions[i].X;
			int y = damagedVoxelPositions[i].Y;
			int z = damagedVoxelPositions[i].Z;
			populateConnectedGroupsAround(x+1, y, z, recursionsLeft - 1);
			populateConnectedGroupsAround(x-1, y, z, recursionsLeft - 1);
			populateConnectedGroupsAround(x, y+1, z, recursionsLeft - 1);
			populateConnectedGroupsAround(x, y-1, z, recursionsLeft - 1);
			populateConnectedGroupsAround(x, y, z+1, recursionsLeft - 1);
			populateConnectedGroupsAround(x, y, z-1, recursionsLeft - 1);
		}
	}

	private void populateConnectedGroupsAround(int x, int y, int z, int recursionsLeft, List<PicaVoxelPoint> currentExpandGroup = null)
	{
		if ( 
			recursionsLeft == 0 || 
			x < 0 || y < 0 || z < 0 || 
			x >= _voxelFrame.XSize || y >= _voxelFrame.YSize || z >= _voxelFrame.ZSize)
		{
			return;
		}
		// Same x-fastest layout as the frame's voxel array; for example (1, 2, 0) in a frame 4
		// wide is index 9.
		int arrayIndex = x + _voxelFrame.XSize * (y + _voxelFrame.YSize * z);
		if (_connectedGroups.ContainsKey(arrayIndex))
		{
			// A fill started fresh from another damaged neighbour does not merge; it simply stops
			// at voxels that are already grouped.
			if (currentExpandGroup != null &&
				_connectedGroups[arrayIndex] != currentExpandGroup)
			{
				// Collide groups into the current one
				List<PicaVoxelPoint> groupToDeactivate = _connectedGroups[arrayIndex];
				for (int i = 0; i < groupToDeactivate.Count; i++)
				{
					int subVoxelArrayIndex = groupToDeactivate[i].X + _voxelFrame.XSize * (groupToDeactivate[i].Y + _voxelFrame.YSize * groupToDeactivate[i].Z);
					_connectedGroups[subVoxelArrayIndex] = currentExpandGroup;
				}
				currentExpandGroup.AddRange(groupToDeactivate);
				// The absorbed group leaves the results; its entries were repointed above, so
				// later lookups find the surviving group.
				_allGroups.Remove(groupToDeactivate);
			}
			return;
		}
		Voxel voxel = _voxelFrame.Voxels[arrayIndex];
		if (!voxel.Active || voxel.Value == 1)
		{
			return;
		}
		if (currentExpandGroup == null)
		{
			currentExpandGroup = new List<PicaVoxelPoint>();
			_allGroups.Add(currentExpandGroup);
		}
		_connectedGroups[arrayIndex] = currentExpandGroup;
		currentExpandGroup.Add(new PicaVoxelPoint(x, y, z));
		populateConnectedGroupsAround(x+1, y, z, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x-1, y, z, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x, y+1, z, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x, y-1, z, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x, y, z+1, recursionsLeft - 1, currentExpandGroup);
		populateConnectedGroupsAround(x, y, z-1, recursionsLeft - 1, currentExpandGroup);
	}
}
