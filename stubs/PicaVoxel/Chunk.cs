// Stand-in for the PicaVoxel library's Chunk component.
// Does: marks the object whose collider stands for a part of a volume (Volume/Frame/Chunks/Chunk).
// Does not: hold or build a mesh.
using UnityEngine;

namespace PicaVoxel
{
	public class Chunk : MonoBehaviour
	{
	}
}
