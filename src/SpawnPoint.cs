using UnityEngine;

/// <summary>
/// A place in a level prefab where LevelManager spawns one enemy of EnemyType. With an
/// ActivationTrigger the enemy's AI waits for that trigger instead of the round start.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
	public EnemyType EnemyType;

	public EnableAITrigger ActivationTrigger;
}
