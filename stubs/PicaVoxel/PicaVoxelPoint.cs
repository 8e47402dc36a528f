// Stand-in for the PicaVoxel library's integer voxel coordinate.
// Does: X/Y/Z array position; a class (the game returns null for "no point"), with value Equals/GetHashCode
//   for lists and dictionaries; == stays a reference comparison, as the game only tests it against null.
// Does not: anything else.
using System;

namespace PicaVoxel
{
	[Serializable]
	public class PicaVoxelPoint : IEquatable<PicaVoxelPoint>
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

		public bool Equals(PicaVoxelPoint other) { return other is not null && X == other.X && Y == other.Y && Z == other.Z; }
		public override bool Equals(object obj) { return Equals(obj as PicaVoxelPoint); }
		public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
		public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ")"; }
	}
}
