using UnityEngine;

public static class TransformUtils
{
	/// <summary>
	/// Destroy is deferred to the end of the frame, so the children are still counted until then.
	/// </summary>
	public static void DestroyAllChildren(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Object.Destroy(parent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Depth first, children in order, inactive ones included; the root itself is not a match.
	/// </summary>
	public static Transform FindChildRecursive(Transform root, string name)
	{
		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChildRecursive(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
