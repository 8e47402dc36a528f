/*
 * A serializable row pairing an EnemyType with the prefab spawned for it.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyConfiguration
{
	public EnemyType EnemyType;

	public Transform EnemyPrefab;
}
