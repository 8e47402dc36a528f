/*
 * Turns trigger contacts between a melee weapon and voxel body parts into damage, with subclasses
 * deciding what a hit does. OnTriggerEnter and OnTriggerStay record each touched part's Volume in
 * _volumesTouched, with a per-volume age kept at the same index in _framesSinceVolumeTouched. Each
 * FixedUpdate offers every recorded volume to tryDamageBodyPart and plays the impact sound once
 * per attack. It then calls onHitAnything once and onStruckOpponent for each distinct character
 * hit. Nothing is recorded until SetDamageActive(true) is called or StartEnabled is set, and each
 * enable starts a new attack ID and empties both lists.
 */
using UnityEngine;
using System.Collections.Generic;
using PicaVoxel;

public class MeleeImpactArea : MonoBehaviour
{
    public bool StartEnabled;
    public bool IsEnvironmentBlade;
    public bool OnlyDamageOncePerAttackID;

    protected bool _isDamageActive;

    protected List<Volume> _volumesTouched = new List<Volume>();
    protected List<int> _framesSinceVolumeTouched = new List<int>();

    protected int _attackID;
    protected float _cuttingDisabledUntilTime;
    protected Character _immuneCharacter;
    protected Character _damageOrigin;
    protected bool _hasPlayedCuttingSoundForAttack;

    /// <summary>
    /// A value of 0 or more stops cutting detached pieces, meaning parts with no FirstPersonMover
    /// above them, once they have been cut that many times; -1 turns the limit off.
    /// </summary>
    public int DontCutPiecesAbove = -1;

    public FirstPersonMover Owner { get; set; }

    public void SetOwner(FirstPersonMover owner)
    {
        Owner = owner;
        SetImmuneCharacter(owner);
        SetDamageOrigin(owner);
    }

    public void SetImmuneCharacter(Character character)
    {
        _immuneCharacter = character;
    }

    public void SetDamageOrigin(Character character)
    {
        _damageOrigin = character;
    }

    void Start()
    {
        if(StartEnabled)
            SetDamageActive(true);
    }

    /// <summary>
    /// Clearing on both enable and disable keeps a new attack from inheriting the contacts of the
    /// previous one.
    /// </summary>
    public virtual void SetDamageActive(bool value)
    {
        _isDamageActive = value;

        _volumesTouched.Clear();
        _framesSinceVolumeTouched.Clear();

        if(value)
        {
            _attackID = Singleton<AttackManager>.Instance.GetNextAttackID();
            _hasPlayedCuttingSoundForAttack = false;
        }
    }

    public void TemporarilyDisableCutting(float timeToWait)
    {
        // FixedUpdate resumes damage only once Time.time is strictly past this point; contacts
        // keep being recorded in the meantime.
        _cuttingDisabledUntilTime = Time.time + timeToWait;
    }

    public bool IsDamageActive()
    {
        return _isDamageActive;
    }

    protected virtual void FixedUpdate()
    {
        if(_isDamageActive && Time.time > _cuttingDisabledUntilTime)
        {
            List<FirstPersonMover> opponentsHitList = new List<FirstPersonMover>();

            bool hitAnything = false;
            // Entries stay in the list after a hit, so a volume kept in contact is offered again
            // each step unless OnlyDamageOncePerAttackID matches it to this attack.
            for(int i = 0; i < _volumesTouched.Count; i++)
            {
                Volume volume = _volumesTouched[i];
                
                if (volume == null)
                    continue;

                MechBodyPart bodyPart = volume.GetComponent<MechBodyPart>();

                if (!bodyPart.CanBeDamaged)
                    continue;

                if(OnlyDamageOncePerAttackID)
                {
                    if(bodyPart.GetLastDamageByAttackID() == _attackID)
                        continue;
                }

                FirstPersonMover otherCharacter = null;

                // Example: with DontCutPiecesAbove set to 2, a loose piece already cut twice is
                // skipped, while a part still under a FirstPersonMover is always tried.
                if(DontCutPiecesAbove >= 0)
                {
                    otherCharacter = bodyPart.transform.GetComponentInParent<FirstPersonMover>();

                    if(otherCharacter == null && bodyPart.GetNumTimesCut() >= DontCutPiecesAbove)
                        continue;
                }

                bool didHit = tryDamageBodyPart(bodyPart);

                if(didHit)
                {
                    hitAnything = true;

                    // When the limit is off, the owner lookup waits until here, so it runs only
                    // for parts that were actually hit.
                    if(DontCutPiecesAbove < 0)
                        otherCharacter = bodyPart.transform.GetComponentInParent<FirstPersonMover>();

                    if(otherCharacter != null && !opponentsHitList.Contains(otherCharacter))
                        opponentsHitList.Add(otherCharacter);

                    if(!_hasPlayedCuttingSoundForAttack)
                    {
                        _hasPlayedCuttingSoundForAttack = true;
                        Singleton<AudioManager>.Instance.PlayClipAtTransform(GetPrimaryImpactSounds(), bodyPart.transform, 0);

                        AudioClipDefinition[] secondaryImapctSounds = GetSecondaryImpactSounds();

                        if(secondaryImapctSounds != null)
                        {
                            Singleton<AudioManager>.Instance.PlayClipAtTransform(secondaryImapctSounds, bodyPart.transform, 0);
                        }
                    }
                }
            }

            if(hitAnything)
                onHitAnything();

            for(int i = 0; i < opponentsHitList.Count; i++)
                onStruckOpponent(opponentsHitList[i]);
        }

        // Ages every contact, even while damage is inactive; a volume not refreshed by a trigger
        // callback for 3 steps is dropped. Walking backwards keeps indices valid while removing
        // from both parallel lists.
        for(int i = _framesSinceVolumeTouched.Count - 1; i >= 0; i--)
        {
            _framesSinceVolumeTouched[i] = _framesSinceVolumeTouched[i] + 1;

            if(_framesSinceVolumeTouched[i] >= 3)
            {
                _framesSinceVolumeTouched.RemoveAt(i);
                _volumesTouched.RemoveAt(i);
            }
        }
    }

    protected virtual AudioClipDefinition[] GetPrimaryImpactSounds()
    {
        return Singleton<AudioLibrary>.Instance.SwordImpacts;
    }

    protected virtual AudioClipDefinition[] GetSecondaryImpactSounds()
    {
        return null;
    }

    protected virtual bool tryDamageBodyPart(MechBodyPart bodyPart)
    {
        throw new System.NotImplementedException("Override in subclasses! ");
    }

    protected virtual void onHitAnything()
    {

    }

    protected virtual void onStruckOpponent(FirstPersonMover limbOwner)
    {

    }

    public void ClearVolumesTouched()
    {
        _framesSinceVolumeTouched.Clear();
        _volumesTouched.Clear();
    }

    void OnTriggerStay(Collider otherCollider)
    {
        // Forwarding stays to the enter handler resets a part's age for as long as it remains
        // inside the trigger.
        OnTriggerEnter(otherCollider);
    }

    protected virtual void OnTriggerEnter(Collider otherCollider)
    {
        if(!_isDamageActive)
            return;

        Chunk chunk = otherCollider.GetComponent<Chunk>();

        if(chunk != null)
        {
            // The Chunk collider is expected three levels below the GameObject that holds the
            // Volume and MechBodyPart.
            Volume parentVolume = chunk.transform.parent.parent.parent.GetComponent<Volume>();

            if(parentVolume != null)
            {
                MechBodyPart bodyPart = parentVolume.GetComponent<MechBodyPart>();

                if(bodyPart != null)
                {
                    // Parts belonging to the character set through SetOwner or SetImmuneCharacter
                    // are never recorded.
                    if(_immuneCharacter != null && bodyPart.GetOwner() == _immuneCharacter)
                        return;

                    // Parts that resist environment blades are not recorded; the failure event
                    // goes out only when their owner exists and is alive.
                    if(IsEnvironmentBlade && !bodyPart.CanBeDamagedByEnvironment)
                    {
                        Character bodyOwner = bodyPart.GetOwner();
                        if(bodyOwner != null && bodyOwner.IsAlive())
                            Singleton<GlobalEventManager>.Instance.Dispatch("EnvironmentBladeFailedToCut");
                        return;
                    }

                    if(!_volumesTouched.Contains(parentVolume))
                    {
                        _volumesTouched.Add(parentVolume);
                        _framesSinceVolumeTouched.Add(0);
                    }

                    // A new entry gets age 0 above; an existing one is found and reset here.
                    int index = _volumesTouched.IndexOf(parentVolume);
                    _framesSinceVolumeTouched[index] = 0;
                }
            }
        }
    }
}
