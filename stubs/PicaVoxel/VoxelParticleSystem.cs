// Stand-in for the PicaVoxel library's voxel particle spray.
// Does: accepts SpawnSingle calls through a static Instance that always exists.
// Does not: spawn, simulate or draw any particle.
using UnityEngine;

namespace PicaVoxel
{
	public class VoxelParticleSystem
	{
		public static readonly VoxelParticleSystem Instance = new VoxelParticleSystem();

		public void SpawnSingle(Vector3 worldPosition, Voxel voxel, float size, Vector3 velocity)
		{
		}
	}
}
