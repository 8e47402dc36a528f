/*
 * Front for a weapon's visual model that passes owner and damage state to its optional
 * MeleeImpactArea and can break the weapon off. DropWeapon moves PartsToDrop into a new physics
 * object under the level's world root and tosses it upward. It gives that object a ground-hit
 * sound, marks it as collectable garbage of this WeaponType, and makes its voxel volumes solid
 * convex colliders before hiding the original model.
 */
using UnityEngine;

public class WeaponModel : MonoBehaviour
{
    public WeaponType WeaponType;
    public Transform[] PartsToDrop;
    public MeleeImpactArea MeleeImpactArea;

    private bool _isWeaponDropped;

    public bool IsWeaponDropped()
    {
        return _isWeaponDropped;
    }

    public void SetOwner(FirstPersonMover owner)
    {
        if(MeleeImpactArea != null)
            MeleeImpactArea.SetOwner(owner);
    }

    public virtual void SetWeaponDamageActive(bool value)
    {
        if(MeleeImpactArea != null)
            MeleeImpactArea.SetDamageActive(value);
    }

    public bool IsWeaponDamageActive()
    {
        if(MeleeImpactArea != null)
            return MeleeImpactArea.IsDamageActive();
        else
            return false;
    }

    public void DropWeapon()
    {
        _isWeaponDropped = true;

        // The weapon counts as dropped even when the model is inactive, but no debris object is
        // created in that case.
        if(!gameObject.activeInHierarchy)
            return;

        GameObject swordGarbage = new GameObject();
        swordGarbage.transform.position = transform.position;

        Rigidbody swordGarbageRigidbody = swordGarbage.AddComponent<Rigidbody>();

        for(int i = 0; i < PartsToDrop.Length; i++)
        {
            // Passing true keeps each part's world position and rotation while it moves under the
            // new object.
            PartsToDrop[i].SetParent(swordGarbage.transform, true);
        }

        swordGarbage.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);

        swordGarbageRigidbody.velocity = new Vector3(0f, 5f, 0f);
        PlaySoundOnHitGround hitGroundSound = swordGarbage.AddComponent<PlaySoundOnHitGround>();
        hitGroundSound.SetClip(Singleton<AudioLibrary>.Instance.SwordHitGround);

        GarbageTarget garbageTarget = swordGarbage.AddComponent<GarbageTarget>();
        garbageTarget.State = GarbageState.ReadyToCollect;
        garbageTarget.SortingWeaponType = WeaponType;

        PicaVoxel.Volume[] volumes = swordGarbage.transform.GetComponentsInChildren<PicaVoxel.Volume>();
        for(int i = 0; i < volumes.Length; i++)
        {
            // Non-trigger convex colliders let the dropped parts collide physically; Unity
            // requires convex mesh colliders on a moving Rigidbody.
            volumes[i].CollisionTrigger = false;
            volumes[i].ChangeCollisionMode(PicaVoxel.CollisionMode.MeshColliderConvex);
        }

        PicaVoxel.Volume rootVolume = swordGarbage.transform.GetComponent<PicaVoxel.Volume>();
        if(rootVolume != null)
        {
            rootVolume.CollisionTrigger = false;
            rootVolume.ChangeCollisionMode(PicaVoxel.CollisionMode.MeshColliderConvex);
        }

        gameObject.SetActive(false);
    }
}
