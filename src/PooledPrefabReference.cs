using System;
using UnityEngine;

/// <summary>
/// Marks an instance made by a PooledPrefab, so it can be returned to its pool.
/// </summary>
public class PooledPrefabReference : MonoBehaviour
{
	[NonSerialized]
	public PooledPrefab OwnerPool;
}
