// Stand-in for the engine's SerializeField attribute: it marks a non-public field as saved with its object;
// the stand-in's Instantiate copies such fields. It does nothing else.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
