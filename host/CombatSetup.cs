using PicaVoxel;
using UnityEngine;
using static PrefabSetup;

/// <summary>
/// The combat parts a blank scene lacks: the player prefab is the player's side (IsPlayer) and
/// carries its UpgradeCollection and EnergySource (the enemy prefabs carry theirs from PrefabSetup);
/// an arrow costs one unit of energy. The pooled
/// prefabs the code fills with its own parts: the arrow (its blade cuts), its ground-impact effect,
/// the mortar shell, its explosion and shrapnel, and the severed body part; two sword trails. Call it after the
/// player and enemy prefabs are built.
/// </summary>
public static class CombatSetup {
	public static void Configure() {
		FirstPersonMover player = Singleton<GameFlowManager>.Instance.PlayerPrefab;
		player.IsPlayer = true;
		player.gameObject.AddComponent<UpgradeCollection>();
		player.gameObject.AddComponent<EnergySource>();

		ProjectileManager projectiles = Singleton<ProjectileManager>.Instance;
		projectiles.ArrowEnergyCost = 1f;
		using (Engine.PrefabScope()) {
			projectiles.ArrowPool.Prefab = buildArrow();
			projectiles.ArrowGroundImpactVFXPool.Prefab = buildEffect("ArrowGroundImpactVFX");
			projectiles.MortarProjectilePool.Prefab = buildMortarShell();
			projectiles.MortarExplosionVFXPool.Prefab = buildEffect("MortarExplosionVFX");
			projectiles.MortarExplosionVFXPool.Prefab.gameObject.AddComponent<Animator>();
			projectiles.MortarExplosionShrapnelPool.Prefab = buildShrapnel();
			fillSeveredBodyPart(Singleton<SeveredVolumeGenerator>.Instance.SeveredBodyPartPrefab.Prefab);
		}
		SwordLineRenderManager trails = Singleton<SwordLineRenderManager>.Instance;
		trails.Renderers = new[] { trailRenderer(trails.transform), trailRenderer(trails.transform) };
	}

	/// <summary>An arrow 40 units a second, 4 s to live, its blade edge across its tip.</summary>
	private static Transform buildArrow() {
		ArrowProjectile arrow = projectile<ArrowProjectile>("Arrow", 40f, 4f);
		arrow.DeflectKnockBackVelocity = 4f;
		arrow.DeflectKnockBackDistance = 0.5f;
		arrow.RangeToMakeFlyBySound = 3f;
		arrow.BladeTransform = Child(arrow.transform, "Blade", new Vector3(0f, 0f, 0.4f));
		arrow.BladeCutArea = arrow.BladeTransform.gameObject.AddComponent<BladeCutArea>();
		arrow.BladeCutArea.EdgePoint1 = Child(arrow.BladeTransform, "EdgePoint1", new Vector3(-0.05f, 0f, 0f));
		arrow.BladeCutArea.EdgePoint2 = Child(arrow.BladeTransform, "EdgePoint2", new Vector3(0.05f, 0f, 0f));
		return arrow.transform;
	}

	/// <summary>A mortar shell: a rigidbody the engine would throw; it explodes 1 s after landing into 6 pieces, knocking down within 3 units.</summary>
	private static Transform buildMortarShell() {
		var shellObject = new GameObject("MortarShell");
		shellObject.AddComponent<Rigidbody>();
		shellObject.AddComponent<BoxCollider>();
		MortarProjectile shell = shellObject.AddComponent<MortarProjectile>();
		shell.TimeToLiveAfterLand = 1f;
		shell.NumShrapnelsToCreate = 6;
		shell.KnockbackRange = 3f;
		return shellObject.transform;
	}

	private static Transform buildShrapnel() {
		BulletProjectile bullet = projectile<BulletProjectile>("MortarShrapnel", 20f, 1f);
		bullet.VoxelDestructionRadius = 1;
		return bullet.transform;
	}

	private static T projectile<T>(string name, float velocity, float timeToLive) where T : Projectile {
		var projectileObject = new GameObject(name);
		T projectile = projectileObject.AddComponent<T>();
		projectile.MainCollider = projectileObject.AddComponent<BoxCollider>();
		projectile.VelocityMagnitude = velocity;
		projectile.TimeToLive = timeToLive;
		return projectile;
	}

	private static Transform buildEffect(string name) {
		var effectObject = new GameObject(name);
		effectObject.AddComponent<ParticleSystem>();
		effectObject.AddComponent<DestroyPooledAfterWait>();
		return effectObject.transform;
	}

	/// <summary>The severed piece: a rigidbody holding one body-part volume, which SeveredVolumeGenerator fills with the cut-off voxels.</summary>
	private static void fillSeveredBodyPart(Transform prefab) {
		prefab.gameObject.AddComponent<Rigidbody>();
		prefab.gameObject.AddComponent<PlaySoundOnHitGround>();
		Transform volume = Child(prefab, "Volume", Vector3.zero);
		volume.gameObject.AddComponent<Volume>();
		MechBodyPart part = volume.gameObject.AddComponent<MechBodyPart>();
		part.ParentConnection = new BodyPartConnection();
		prefab.gameObject.AddComponent<SeveredBodyPart>().RootBodyPart = part;
	}

	private static SwordLineRenderer trailRenderer(Transform parent) {
		Transform trail = Child(parent, "SwordLineRenderer", Vector3.zero);
		trail.gameObject.AddComponent<LineRenderer>();
		return trail.gameObject.AddComponent<SwordLineRenderer>();
	}
}
