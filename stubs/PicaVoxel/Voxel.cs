// Stand-in for the PicaVoxel library's voxel value (written from the game's calls, not from the library).
// Does: holds a voxel's state, colour and value byte; default(Voxel) is an inactive voxel.
// Does not: carry any rendering data.
using System;
using UnityEngine;

namespace PicaVoxel
{
	public enum VoxelState : byte { Inactive, Active }

	[Serializable]
	public struct Voxel
	{
		public VoxelState State;
		public Color Color;
		public byte Value;

		public bool Active { get { return State == VoxelState.Active; } }
	}
}
