/*
 * Spawns sword, hammer and smash visual effects at given world positions, and hands out attack IDs
 * from a single counter. The smash effect is taken from a pool and given a countdown for return.
 * The other three are fresh instances that nothing here removes.
 */
using UnityEngine;


public class AttackManager : Singleton<AttackManager>
{
    public float KickEneryCost = 1f;
    public float VoxelCutDuration;

    /// <summary>
    /// Starts at zero, and each GetNextAttackID call returns it before bumping it, giving 0, 1, 2
    /// and so on.
    /// </summary>
    private int _globalAttackCounter;
    public Transform SwordBlockVFXPrefab;
    public Transform SwordHitVFXPrefab;
    public Color HitColor;

    public Transform HammerHitEffectPrefab;

    public PooledPrefab SmashSeparationVFX;
    public float SmashSeparationDestroyTime;

    public void CreateSmashSeparationVFX(Vector3 position)
    {
        Transform vfx = SmashSeparationVFX.InstantiateNewObject(false);
        vfx.position = position;

        // The pooled object is handed back after SmashSeparationDestroyTime.
        vfx.GetComponent<DestroyPooledAfterWait>().StartCountdown(SmashSeparationDestroyTime);

        ParticleSystem particle = vfx.GetComponent<ParticleSystem>();
        // A pooled object may have played before, so its particle clock is rewound and restarted,
        // with true including child systems.
        particle.time = 0;
        particle.Play(true);
    }

    public void CreateHammerHitEffectVFX(Vector3 position)
    {
        Transform vfx = GameObject.Instantiate(HammerHitEffectPrefab);
        vfx.position = position;
    }
    
    public void CreateSwordBlockVFX(Vector3 position)
    {
        Transform vfx = GameObject.Instantiate(SwordBlockVFXPrefab);
        vfx.position = position;
    }

    public void CreateSwordHitVFX(Vector3 position)
    {
        Transform vfx = GameObject.Instantiate(SwordHitVFXPrefab);
        vfx.position = position;
    }

    public int GetNextAttackID()
    {
        return _globalAttackCounter++;
    }
}
