/*
 * Singleton that owns the SettingsData record. Initialize must run before any getter or setter,
 * because they all dereference _data, which is null until then. Initialize either loads the saved
 * record and patches missing values, or builds one from the inspector defaults. In both cases it
 * applies quality and resolution. Every setter writes one field and then saves the whole record at
 * once. The volume setters also dispatch events to listeners. Update watches
 * Screen.currentResolution and saves and applies any change it sees.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsManager : Singleton<SettingsManager>
{
	public float MinMouseSensitivity;
	public float MaxMouseSensitivity;
	public float DefaultMouseSensitivity;
	public bool DefaultInvertMouse;
	public bool DefaultSubtitles;
	public float DefaultSoundVolume;
	public float DefaultMusicVolume;
	public float DefaultCommentatorVolume;
	public int DefaultMaxTwitchSpawnsPerEnemyType;
	public int DefaultMaxTwitchEnemiesPerPlayerPerRound;

	private SettingsData _data;

	private int _screenWidthLastFrame;
	private int _screenHeightLastFrame;

	/// <summary>
	/// Taking the snapshot here keeps Update from treating the first frame as a resolution change.
	/// </summary>
	public override void Awake() {
		base.Awake();
		_screenWidthLastFrame = Screen.currentResolution.width;
		_screenHeightLastFrame = Screen.currentResolution.height;
	}

    public void Initialize()
    {
		if (Singleton<DataRepository>.Instance.TryLoad<SettingsData>("SettingsData", out _data))
        {
            //Initialize settings
			QualitySettings.SetQualityLevel(GetSavedQualityIndex());
			Screen.SetResolution(_data.ScreenResolutionWidth, _data.ScreenResolutionHeight, Screen.fullScreen);

			// A save without the dictionary gets one seeded with spidertron6000 = 1. This patch is
			// written to disk only by the migration save below or by a later setter.
			if (_data.MaxTwitchEnemiesPerRound == null) {
				_data.MaxTwitchEnemiesPerRound = new Dictionary<string, int>();
				_data.MaxTwitchEnemiesPerRound["spidertron6000"] = 1;
			}
			
			// A stored 0 counts as unset, so it is replaced by the default on every load.
			if (_data.MaxTwitchEnemiesPerPlayerPerRound == 0) {
				_data.MaxTwitchEnemiesPerPlayerPerRound = DefaultMaxTwitchEnemiesPerPlayerPerRound;
			}

            // Runs once per save: commentator volume is reset to the default, the flag is set, and
            // the record is saved.
            if (!_data.HasMigratedFrom04) {
			    _data.CommentatorVolume = DefaultCommentatorVolume;
                _data.HasMigratedFrom04 = true;
                saveData();
            }
        }
        else
        {
			_data = new SettingsData();
			_data.MouseSensitivity = DefaultMouseSensitivity;
			_data.InvertMouse = DefaultInvertMouse;
			// Stores the name of the current quality level, so GetSavedQualityIndex can find it by
			// name.
			_data.QualityName = QualitySettings.names[QualitySettings.GetQualityLevel()];
			// Screen.width and Screen.height give the current window size, which is the same
			// measure GetCurrentScreenResolutionIndex compares against.
			_data.ScreenResolutionWidth = Screen.width;
			_data.ScreenResolutionHeight = Screen.height;
			_data.ShowSubtitles = DefaultSubtitles;
			_data.SoundVolume = DefaultSoundVolume;
			_data.MusicVolume = DefaultMusicVolume;
			_data.CommentatorVolume = DefaultCommentatorVolume;
			_data.MaxTwitchEnemiesPerRound = new Dictionary<string, int>();
			_data.MaxTwitchEnemiesPerRound["spidertron6000"] = 1; // Seed the Spidertron
			_data.MaxTwitchEnemiesPerPlayerPerRound = DefaultMaxTwitchEnemiesPerPlayerPerRound;
			_data.HasMigratedFrom04 = true; // a fresh save is already past the 0.4 migration
			saveData();
		}
		// Taken after quality and resolution are applied, so Update compares against the state
		// Initialize left.
		_screenWidthLastFrame = Screen.currentResolution.width;
		_screenHeightLastFrame = Screen.currentResolution.height;
	}

	/// <summary>
	/// Clears only the first three tutorial flags; the kick and hammer flags keep their values.
	/// </summary>
	public void ResetData() {
		if (_data != null) {
			_data.HasSeenTutorialOverlay = false;
			_data.HasSeenTutorialOverlayBow = false;
			_data.HasSeenTutorialOverlayJetpack = false;
			saveData();
		}
	}

	private void saveData() {
        Singleton<DataRepository>.Instance.Save(_data, "SettingsData");
	}
	
	public void SetMouseSensitivity(float value) {
		_data.MouseSensitivity = value;
		saveData();
	}
	
	public void SetInvertMouse(bool value) {
		_data.InvertMouse = value;
		saveData();
	}
	
	public float GetMouseSensitivity() {
		return _data.MouseSensitivity;
	}
	
	public bool GetInvertMouse() {
		return _data.InvertMouse;
	}

	/// <summary>
	/// Builds one label per entry in Screen.resolutions at the same index, so a dropdown index maps
	/// straight back. The entry that matches currentResolution gets a suffix, for example "1920 x
	/// 1080 (native)".
	/// </summary>
	public string[] GetScreenResolutionStrings() {
		string[] resolutionStrings = new string[Screen.resolutions.Length];
		for (int i = 0; i < Screen.resolutions.Length; ++i) {
			Resolution resolution = Screen.resolutions[i];
			resolutionStrings[i] = resolution.width + " x " + resolution.height;
			if (Screen.currentResolution.width == resolution.width &&
			    Screen.currentResolution.height == resolution.height) {
				resolutionStrings[i] += " (native)";
			}
		}
		return resolutionStrings;
	}

	/// <summary>
	/// Matches the window size, not the monitor resolution, and returns -1 when no listed entry
	/// matches.
	/// </summary>
	public int GetCurrentScreenResolutionIndex() {
		for (int i = 0; i < Screen.resolutions.Length; ++i) {
			Resolution resolution = Screen.resolutions[i];
			if (Screen.width == resolution.width && Screen.height == resolution.height) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// qualityIndex must be a valid index into QualitySettings.names. The name is saved rather than
	/// the index, and passing true applies expensive changes as well.
	/// </summary>
	public void SetQuality(int qualityIndex) {
		string qualityName = QualitySettings.names[qualityIndex];
		_data.QualityName = qualityName;
		saveData();
		QualitySettings.SetQualityLevel(qualityIndex, true);
	}

	/// <summary>
	/// Finds the saved name in QualitySettings.names. An unknown or null name falls back to the
	/// last index: with 6 levels, it returns 5.
	/// </summary>
	public int GetSavedQualityIndex() {
		for (int i = 0; i < QualitySettings.names.Length; ++i) {
			if (QualitySettings.names[i] == _data.QualityName) {
				return i;
			}
		}
		return QualitySettings.names.Length - 1;
	}

	/// <summary>
	/// Saves first and then applies, so the stored size is the requested one even if the window
	/// ends up a different size.
	/// </summary>
	public void SetResolution(int width, int height) {
		_data.ScreenResolutionWidth = width;
		_data.ScreenResolutionHeight = height;
		saveData();
		Screen.SetResolution(width, height, Screen.fullScreen);
	}

	public bool ShouldShowSubtitles() {
		return _data.ShowSubtitles;
	}

	public void SetShouldShowSubtitles(bool value) {
		_data.ShowSubtitles = value;
		saveData();
	}

	public float GetSoundVolume() {
		return _data.SoundVolume;
	}

	public float GetMusicVolume() {
		return _data.MusicVolume;
	}

	public float GetCommentatorVolume() {
		return _data.CommentatorVolume;
	}

	public void SetSoundVolume(float value) {
		_data.SoundVolume = value;
		saveData();
		Singleton<GlobalEventManager>.Instance.Dispatch("SoundVolumeChanged");
	}

	public void SetMusicVolume(float value) {
		_data.MusicVolume = value;
		saveData();
		Singleton<GlobalEventManager>.Instance.Dispatch("MusicVolumeChanged");
	}

	public void SetCommentatorVolume(float value) {
		_data.CommentatorVolume = value;
		saveData();
		Singleton<GlobalEventManager>.Instance.Dispatch("CommentatorVolumeChanged");
	}

	public bool HasSentFeedback() {
		return _data.HasSentFeedback;
	}

	public void SetHasSentFeedback() {
		_data.HasSentFeedback = true;
		saveData();
	}

	public bool HasSeenTutorialOverlay() {
		return _data.HasSeenTutorialOverlay;
	}
	
	public void MarkTutorialOverlaySeen() {
		_data.HasSeenTutorialOverlay = true;
		saveData();
	}
	
	public bool HasSeenTutorialOverlayBow() {
		return _data.HasSeenTutorialOverlayBow;
	}
	
	public void MarkTutorialOverlayBowSeen() {
		_data.HasSeenTutorialOverlayBow = true;
		saveData();
	}

	public bool HasSeenJetpackTutorial() {
		return _data.HasSeenTutorialOverlayJetpack;
	}

	public void MarkTutorialOverlayJetpackSeen() {
		_data.HasSeenTutorialOverlayJetpack = true;
		saveData();
	}

	public bool HasSeenKickTutorial() {
		return _data.HasSeenTutorialOverlayKick;
	}
	
	public void MarkTutorialOverlayKickSeen() {
		_data.HasSeenTutorialOverlayKick = true;
		saveData();
	}

	public bool HasSeenHammerTutorial() {
		return _data.HasSeenTutorialOverlayHammer;
	}
	
	public void MarkTutorialOverlayHammerSeen() {
		_data.HasSeenTutorialOverlayHammer = true;
		saveData();
	}

	/// <summary>
	/// Unlisted enemy IDs use DefaultMaxTwitchSpawnsPerEnemyType. The dictionary is never null
	/// after Initialize, which creates it when it is missing.
	/// </summary>
	public int GetMaxNumTwitchEnemiesPerRound(string enemySpawnID) {
		if (_data.MaxTwitchEnemiesPerRound.ContainsKey(enemySpawnID)) {
			return _data.MaxTwitchEnemiesPerRound[enemySpawnID];
		}
		return DefaultMaxTwitchSpawnsPerEnemyType;
	}
	
	public void SetMaxNumTwitchEnemiesPerRound(string enemySpawnID, int value) {
		_data.MaxTwitchEnemiesPerRound[enemySpawnID] = value;
		saveData();
	}

	public int GetMaxTwitchEnemiesPerPlayerPerRound() {
		return _data.MaxTwitchEnemiesPerPlayerPerRound;
	}
	
	public void SetMaxTwitchEnemiesPerPlayerPerRound(int value) {
		_data.MaxTwitchEnemiesPerPlayerPerRound = value;
		saveData();
	}

	/// <summary>
	/// A change in the monitor resolution is saved and applied as the window size through
	/// SetResolution, and then the snapshot is updated so this runs once per change.
	/// </summary>
	void Update() {
		if (Screen.currentResolution.width != _screenWidthLastFrame ||
		    Screen.currentResolution.height != _screenHeightLastFrame) {
			SetResolution(Screen.currentResolution.width, Screen.currentResolution.height);
			_screenWidthLastFrame = Screen.currentResolution.width;
			_screenHeightLastFrame = Screen.currentResolution.height;
		}
	}
}
