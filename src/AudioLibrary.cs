/*
 * AudioClipDefinition pairs a clip with the mixer group it belongs to, and AudioLibrary is a
 * singleton that holds many of these definitions, grouped into regions by game feature. It has no
 * logic of its own. Other code reads its fields through Singleton<AudioLibrary>.Instance and hands
 * them to the audio managers. For example, SettingsMenu passes SoundVolumeTest to
 * AudioManager.PlayClipGlobal when the sound slider moves. Fields typed as arrays fit the array
 * overloads, such as PlaySoundOnHitGround.SetClip(AudioClipDefinition[]). Single fields fit the
 * single-definition overloads.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Marked Serializable so Unity stores it inline and shows it in the inspector, both as a single
/// field and as array elements in AudioLibrary.
/// </summary>
[Serializable]
public class AudioClipDefinition {
    /// <summary>
    /// The asset to play; it is kept together with MixerGroup so each sound carries its own
    /// routing.
    /// </summary>
    public AudioClip Clip;
    public AudioMixerGroup MixerGroup;
}


/// <summary>
/// Every field is public and is set in the Unity inspector on the singleton's object; the class
/// only stores references and never changes them at run time.
/// </summary>
public class AudioLibrary : Singleton<AudioLibrary> {

    #region Music

    public AudioClipDefinition[] CombatMusic;
    public AudioClipDefinition[] VictoryMusic;
    public AudioClipDefinition[] UpgradeRoomMusic;

    public AudioClipDefinition EmperorSpeechMusic;
    public AudioClipDefinition EmperorSpeechEndRiser;

    public AudioClipDefinition GhostSpeechMusic;
    public AudioClipDefinition Chapter2GarbageChaseMusic;

    #endregion

    #region Sword Sounds

    public AudioClipDefinition[] BeginSwordSwings;
    public AudioClipDefinition[] SwordSwingsVertical;
    public AudioClipDefinition SwordSwingHorizontal;
    public AudioClipDefinition SwordSwingAirCleave;
    /// <summary>
    /// Arrays hold alternatives for one kind of sound; they are passed whole to the array overloads
    /// rather than indexed here.
    /// </summary>
    public AudioClipDefinition[] SwordImpacts;
    public AudioClipDefinition[] SwordBlocks;
    public AudioClipDefinition SwordHitGround;
    public AudioClipDefinition[] BodyPartsHitGround;

    #endregion

    #region Jump

    public AudioClipDefinition JumpUp;
    
    #endregion

    #region Bow

    public AudioClipDefinition[] ArrowFlyBy;
    public AudioClipDefinition BowDraw;
    public AudioClipDefinition BowRelease;
    public AudioClipDefinition[] ArrowImpactCut;
    public AudioClipDefinition[] ArrowImpactGround;
    public AudioClipDefinition[] ArrowHitSword;

    #endregion

    #region Footsteps

    public AudioClipDefinition[] Footstep;
    public AudioClipDefinition[] FootstepMetal;
    public AudioClipDefinition[] FootstepRobot;

    #endregion

    #region Generic Game Sounds

    public AudioClipDefinition RoundStart;
    public AudioClipDefinition RoundVictory;
    public AudioClipDefinition RoundDefeat;

    #endregion

    #region Mortar Sounds

    public AudioClipDefinition[] MortarProjectileLand;
    public AudioClipDefinition[] MortarExplosion;
    public AudioClipDefinition[] MortarFire;
    public AudioClipDefinition[] MortarWalkerExplosion;

    #endregion

    #region Misc Environment Sounds

    public AudioClipDefinition LiftTravel;
    public AudioClipDefinition LiftArrived;
    public AudioClipDefinition LiftStarted;

    public AudioClipDefinition ForcefieldHum;
    public AudioClipDefinition ForcefieldRepulse;
    public AudioClipDefinition ForcefieldOverload;

    public AudioClipDefinition GarbageHelicopterLoop;

    #endregion

    #region Enemy Specfic

    public AudioClipDefinition EmperorLand;
    public AudioClipDefinition SpiderLand;

    #endregion

    #region Ghost

    public AudioClipDefinition GhostWin1HumansEscapedSound;

    #endregion

    #region Upgrades

    public AudioClipDefinition ActivateClone;
    public AudioClipDefinition[] Welding;
    public AudioClipDefinition PushEnergy;

    public AudioClipDefinition CloneDroneRiser;
    public AudioClipDefinition CloneDroneIntro;
    #endregion

    #region UI Sounds

    public AudioClipDefinition[] UpgradeButtonClicked;
    #endregion

    #region Jetpack

    public AudioClipDefinition JetpackActivate;
    public AudioClipDefinition JetpackLoop;
    public AudioClipDefinition JetpackDisengage;

    #endregion

    #region Horns

    public AudioClipDefinition DifficultyShiftHorn;

    #endregion

    #region Settings Menu

    /// <summary>
    /// Played by SettingsMenu.OnSoundVolumeChanged as a test of the new volume. That method limits
    /// it to one play per MinWaitBetweenSoundTests seconds of real time.
    /// </summary>
    public AudioClipDefinition[] SoundVolumeTest;
    #endregion


    #region KickSounds

    public AudioClipDefinition[] KickSwoosh;
    public AudioClipDefinition[] KickImpact;

    #endregion

    #region Jump Pads

    public AudioClipDefinition JumpPadAcivate;

    #endregion

    #region Twitch

    public AudioClipDefinition[] TwitchEmoteActivationSound;
    public AudioClipDefinition[] TwitchBetSettledSound;
    public AudioClipDefinition[] TwitchBetSettledUsernameSound;

    #endregion

    #region Hammer

    public AudioClipDefinition[] HammerImpacts;
    public AudioClipDefinition[] HammerImpacts2;
    public AudioClipDefinition[] HammerHitEnvironment;
    #endregion

}
