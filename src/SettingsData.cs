/*
 * Plain settings record that SettingsManager saves and loads through DataRepository under the key
 * "SettingsData". Zero, false and null in loaded fields are what Initialize tests to patch older
 * saves.
 */
using System.Collections.Generic;

public class SettingsData
{
	public float MouseSensitivity;
	public bool InvertMouse;
	public string QualityName;
	public int ScreenResolutionWidth;
	public int ScreenResolutionHeight;
	public float SoundVolume;
	public float MusicVolume;
	public float CommentatorVolume;
	public bool ShowSubtitles;
	public bool HasSentFeedback;
	public bool HasSeenTutorialOverlay;
	public bool HasSeenTutorialOverlayBow;
	public bool HasSeenTutorialOverlayJetpack;
	public bool HasSeenTutorialOverlayKick;
	public bool HasSeenTutorialOverlayHammer;
	public Dictionary<string,int> MaxTwitchEnemiesPerRound;
	public int MaxTwitchEnemiesPerPlayerPerRound;
    /// <summary>
    /// Initialize reads false as a save that has not been migrated yet, and resets
    /// CommentatorVolume once.
    /// </summary>
    public bool HasMigratedFrom04;
}
