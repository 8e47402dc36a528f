// Stand-in for the PicaVoxel library's Frame component (written from the game's calls, not from the library).
// Does: holds the voxels for real in a plain array (index = x + XSize * (y + YSize * z)), reads and edits them,
//   and converts positions: voxel (x, y, z) fills the frame-local box [x, x+1) * VoxelSize (same for y, z), and
//   world positions go through this frame's transform.
// Does not: build meshes; the chunk update calls do nothing.
using UnityEngine;

namespace PicaVoxel
{
	public class Frame : MonoBehaviour
	{
		public int XSize;
		public int YSize;
		public int ZSize;
		public Voxel[] Voxels;

		public Volume ParentVolume { get { return transform.parent.GetComponent<Volume>(); } }

		public int GetArrayIndex(int x, int y, int z) { return x + XSize * (y + YSize * z); }
		public int GetArrayIndex(PicaVoxelPoint point) { return GetArrayIndex(point.X, point.Y, point.Z); }

		private bool isInside(int x, int y, int z)
		{
			return x >= 0 && y >= 0 && z >= 0 && x < XSize && y < YSize && z < ZSize;
		}

		public Voxel? GetVoxelAtArrayPosition(int x, int y, int z)
		{
			if (!isInside(x, y, z))
				return null;
			return Voxels[GetArrayIndex(x, y, z)];
		}

		public Voxel? GetVoxelAtArrayPosition(PicaVoxelPoint point) { return GetVoxelAtArrayPosition(point.X, point.Y, point.Z); }

		public void SetVoxelAtArrayPosition(int x, int y, int z, Voxel voxel)
		{
			if (isInside(x, y, z))
				Voxels[GetArrayIndex(x, y, z)] = voxel;
		}

		public void SetVoxelAtArrayPosition(PicaVoxelPoint point, Voxel voxel) { SetVoxelAtArrayPosition(point.X, point.Y, point.Z, voxel); }

		public void SetVoxelStateAtArrayPosition(PicaVoxelPoint point, VoxelState state)
		{
			if (isInside(point.X, point.Y, point.Z))
				Voxels[GetArrayIndex(point)].State = state;
		}

		public PicaVoxelPoint GetVoxelArrayPositionFromLocalPos(Vector3 localPosition)
		{
			float size = ParentVolume.VoxelSize;
			return new PicaVoxelPoint(Mathf.FloorToInt(localPosition.x / size), Mathf.FloorToInt(localPosition.y / size), Mathf.FloorToInt(localPosition.z / size));
		}

		public PicaVoxelPoint GetVoxelArrayPosition(Vector3 worldPosition)
		{
			return GetVoxelArrayPositionFromLocalPos(transform.InverseTransformPoint(worldPosition));
		}

		public Voxel? GetVoxelAtLocalPosition(Vector3 localPosition)
		{
			return GetVoxelAtArrayPosition(GetVoxelArrayPositionFromLocalPos(localPosition));
		}

		public Voxel? GetVoxelAtWorldPosition(Vector3 worldPosition)
		{
			return GetVoxelAtArrayPosition(GetVoxelArrayPosition(worldPosition));
		}

		// The centre of voxel (x, y, z) in world space; also for positions outside the array.
		public Vector3 GetVoxelWorldPosition(int x, int y, int z)
		{
			float size = ParentVolume.VoxelSize;
			return transform.TransformPoint(new Vector3((x + 0.5f) * size, (y + 0.5f) * size, (z + 0.5f) * size));
		}

		public void UpdateAllChunks() { }
		public void UpdateAllChunksNextFrame() { }
		public void SetChunkAtVoxelPositionDirty(int x, int y, int z) { }
	}
}
