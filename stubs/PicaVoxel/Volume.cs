// Stand-in for the PicaVoxel library's Volume component (written from the game's calls, not from the library).
// Does: holds the volume's sizes, voxel size, pivot, material and trigger setting; its frame is the first
//   child object carrying a Frame. GetCurrentFrame makes that child (Volume/Frame/Chunks/Chunk, the Chunk with a
//   collider so a hit area can touch it) sized XSize*YSize*ZSize with all voxels inactive when there is none.
//   Fill a fresh volume by setting its sizes and VoxelSize, then GetCurrentFrame().SetVoxelAtArrayPosition(...).
// Does not: animate frames, build meshes or colliders' shapes; ChangeCollisionMode/CreateChunks do nothing.
using UnityEngine;

namespace PicaVoxel
{
	public enum CollisionMode { MeshColliderConvex }

	public class Volume : MonoBehaviour
	{
		public int XSize;
		public int YSize;
		public int ZSize;
		public float VoxelSize = 0.1f;
		public Vector3 Pivot;
		public Material Material;
		public bool CollisionTrigger = true;

		public Frame GetCurrentFrame()
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Frame frame = transform.GetChild(i).GetComponent<Frame>();
				if (frame != null)
					return frame;
			}
			return createFrame();
		}

		public void ChangeCollisionMode(CollisionMode mode)
		{
		}

		// Chunks are meshes in the library; here the one chunk object already exists with the frame.
		public void CreateChunks()
		{
		}

		private Frame createFrame()
		{
			GameObject frameObject = new GameObject("Frame");
			frameObject.transform.SetParent(transform, false);
			frameObject.transform.localPosition = -Pivot;
			Frame frame = frameObject.AddComponent<Frame>();
			frame.XSize = XSize;
			frame.YSize = YSize;
			frame.ZSize = ZSize;
			frame.Voxels = new Voxel[XSize * YSize * ZSize];

			GameObject chunks = new GameObject("Chunks");
			chunks.transform.SetParent(frameObject.transform, false);
			GameObject chunk = new GameObject("Chunk");
			chunk.transform.SetParent(chunks.transform, false);
			chunk.AddComponent<Chunk>();
			chunk.AddComponent<Collider>();
			return frame;
		}
	}
}
