/*
 * Scene-wide factory for arrows, mortar shells, shrapnel and their effects, each drawn from its
 * own PooledPrefab. Projectiles are returned by their own code or by DestroyAllProjectiles. Effect
 * objects return themselves through a DestroyPooledAfterWait countdown set to the particle
 * system's duration.
 */
using UnityEngine;
using PicaVoxel;

public class ProjectileManager : Singleton<ProjectileManager>
{
    public float ArrowEnergyCost;

    public PooledPrefab ArrowPool;
    public PooledPrefab ArrowGroundImpactVFXPool;
    public PooledPrefab MortarProjectilePool;
    public PooledPrefab MortarExplosionVFXPool;
    public PooledPrefab MortarExplosionShrapnelPool;

    /// <summary>
    /// Only the three projectile pools are emptied; impact and explosion effects run out their own
    /// countdowns.
    /// </summary>
    public void DestroyAllProjectiles()
    {
        ArrowPool.DestroyAllObjects();
        MortarProjectilePool.DestroyAllObjects();
        MortarExplosionShrapnelPool.DestroyAllObjects();
    }

    public ArrowProjectile CreateInactiveArrow()
    {
        Transform newArrow = ArrowPool.InstantiateNewObject();
        ArrowProjectile arrowComponent = newArrow.GetComponent<ArrowProjectile>();

        // The arrow comes back stopped and without a trail, so the caller must call StartFlying to
        // launch it.
        arrowComponent.SetInactive();

        return arrowComponent;
    }

    public float GetArrowVelocity()
    {
        // Read from the pooled prefab rather than a live arrow, so it works before any arrow
        // exists.
        return ArrowPool.Prefab.GetComponent<Projectile>().VelocityMagnitude;
    }
    
    public void CreateArrowGroundImpactVFX(Vector3 position, Vector3 arrowFlyDirection)
    {
        Transform newArrowImpactVFXGameObject = ArrowGroundImpactVFXPool.InstantiateNewObject();
        ParticleSystem newArrowImpactVFX = newArrowImpactVFXGameObject.GetComponent<ParticleSystem>();

        newArrowImpactVFX.Play();
        newArrowImpactVFXGameObject.transform.position = position;
        newArrowImpactVFXGameObject.transform.forward = arrowFlyDirection;
        // The countdown equals one run of the particle system, after which the object goes back to
        // its pool.
        newArrowImpactVFXGameObject.GetComponent<DestroyPooledAfterWait>().StartCountdown(newArrowImpactVFX.duration);
    }

    public MortarProjectile CreateMortarProjectile(Character owner)
    {
        Transform newMortar = MortarProjectilePool.InstantiateNewObject();
        MortarProjectile mortarComponent = newMortar.GetComponent<MortarProjectile>();

        mortarComponent.Initialize(owner);

        return mortarComponent;
    }

    public void CreateMortarExplodeVFX(Vector3 position)
    {
        Transform newMortarExplosionVFXGameObject = MortarExplosionVFXPool.InstantiateNewObject();
        ParticleSystem newMortarExplosionVFX = newMortarExplosionVFXGameObject.GetComponent<ParticleSystem>();

        newMortarExplosionVFX.Play();
        newMortarExplosionVFXGameObject.transform.position = position;
        newMortarExplosionVFXGameObject.GetComponent<DestroyPooledAfterWait>().StartCountdown(newMortarExplosionVFX.duration);

        // Restarts the Explode state on layer 0 at normalized time 0, so every reuse of the pooled
        // object plays it from the start.
        newMortarExplosionVFXGameObject.GetComponent<Animator>().Play("Explode", 0, 0);
    }

    public BulletProjectile CreateMortarShrapnel(Vector3 startPosition, Vector3 flyDirection, Character owner)
    {
        Transform newShrapnel = MortarExplosionShrapnelPool.InstantiateNewObject();
        BulletProjectile bulletComponent = newShrapnel.GetComponent<BulletProjectile>();

        // Shrapnel never makes a fly-by sound and is launched immediately.
        bulletComponent.StartFlying(startPosition, flyDirection, false, owner);

        return bulletComponent;
    }
}
