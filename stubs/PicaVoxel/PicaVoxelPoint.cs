// Stand-in for the PicaVoxel library's integer voxel coordinate.
// Does: X/Y/Z array position; a class (the game returns null for "no point"); == and Equals compare references, as
//   the game only tests a point against null.
// Does not: anything else.
using System;

namespace PicaVoxel
{
	[Serializable]
	public class PicaVoxelPoint
	{
		public int X;
		public int Y;
		public int Z;

		public PicaVoxelPoint(int x, int y, int z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}
