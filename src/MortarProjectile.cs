/*
 * Mortar shell taken from a pool. Initialize arms it, the first qualifying collision marks it
 * landed, and Update detonates it TimeToLiveAfterLand seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class MortarProjectile : MonoBehaviour
{
    public float TimeToLiveAfterLand;
    public int NumShrapnelsToCreate;
    public float KnockbackRange;

    private float _timeToDetonate;
    private float _timeFired;
    private bool _hasLanded;
    private Character _owner;

    public void Initialize(Character owner)
    {
        _hasLanded = false;
        _timeFired = Time.time;
        _owner = owner;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions in the first 0.2 seconds after firing, and contacts with other mortar shells,
        // do not count as landing; _hasLanded makes landing happen only once.
        if(!_hasLanded && Time.time > _timeFired + 0.2f && collision.gameObject.GetComponent<MortarProjectile>() == null)
        {
            _hasLanded = true;

            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.MortarProjectileLand, transform, 0);
            _timeToDetonate = Time.time + TimeToLiveAfterLand;
        }
    }

    void Update()
    {
        if(_hasLanded && Time.time > _timeToDetonate)
        {
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject);

            Singleton<ProjectileManager>.Instance.CreateMortarExplodeVFX(transform.position);
            Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.MortarExplosion, transform.position);

            for(int i = 0; i < NumShrapnelsToCreate; i++)
            {
                // Each shrapnel piece gets a random, mostly horizontal direction with a small
                // upward component, and carries the mortar's owner.
                Singleton<ProjectileManager>.Instance.CreateMortarShrapnel(transform.position, new Vector3(Random.Range(-1, 1f), Random.Range(0.05f, 0.3f), Random.Range(-1f, 1f)), _owner);
            }

            // Every living, upright character within KnockbackRange is sent falling along the
            // normalized direction from the blast centre to that character.
            List<FirstPersonMover> mechsAroundTheExplosion = Singleton<CharacterTracker>.Instance.GetLivingUprightCharactersAround(transform.position, KnockbackRange);

            for(int i = 0; i < mechsAroundTheExplosion.Count; i++)
            {
                mechsAroundTheExplosion[i].SendFalling((mechsAroundTheExplosion[i].transform.position - transform.position).normalized, 1f);
            }
        }
    }
}
