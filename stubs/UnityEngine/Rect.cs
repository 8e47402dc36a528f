// Stand-in for the engine's Rect: a 2D rectangle's size (all its callers read); nothing engine-specific.
namespace UnityEngine
{
	public struct Rect
	{
		public float width;
		public float height;
	}
}
