using UnityEngine;

/// <summary>
/// The combat parts a blank scene lacks: the player prefab is the player's side (IsPlayer) and
/// carries its UpgradeCollection and EnergySource; every other FirstPersonMover prefab of
/// EnemyFactory carries an UpgradeCollection (levels from its EnemyUpgrades list, empty unless set);
/// an arrow costs one unit of energy. Call it after the player and enemy prefabs are built.
/// </summary>
public static class CombatSetup {
	public static void Configure() {
		FirstPersonMover player = Singleton<GameFlowManager>.Instance.PlayerPrefab;
		player.IsPlayer = true;
		addIfMissing<UpgradeCollection>(player.gameObject);
		addIfMissing<EnergySource>(player.gameObject);

		foreach (EnemyConfiguration enemy in Singleton<EnemyFactory>.Instance.Enemies) {
			if (enemy.EnemyPrefab != null && enemy.EnemyPrefab.GetComponent<FirstPersonMover>() != null) {
				addIfMissing<UpgradeCollection>(enemy.EnemyPrefab.gameObject);
			}
		}

		Singleton<ProjectileManager>.Instance.ArrowEnergyCost = 1f;
	}

	private static void addIfMissing<T>(GameObject prefab) where T : Component {
		if (prefab.GetComponent<T>() == null) prefab.AddComponent<T>();
	}
}
