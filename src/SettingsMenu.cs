/*
 * Settings panel that fills its UI controls from SettingsManager in Show and writes user changes
 * back through the change handlers. The handlers for invert mouse and mouse sensitivity check
 * _hasPopulatedSettings, so values set while the panel is filled are not written back. The other
 * handlers have no such check. Moving the sound or commentator volume slider plays a test sound,
 * limited by MinWaitBetweenSoundTests seconds of real time, and both sliders share one timestamp.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SettingsMenu : MonoBehaviour
{
	public Toggle InvertMouseToggle;
	public Slider MouseSensitivitySlider;
	public Dropdown ScreenResolutionDropDown;
	public Dropdown QualityDropDown;
	public Toggle FullScreenToggle;
	public Slider SoundVolume;
	public Slider MusicVolume;
	public Slider CommentatorsVolume;
	public Toggle SubtitlesToggle;
	/// <summary>
	/// Seconds of real time between test sounds; real time keeps the limit working while the game
	/// is paused.
	/// </summary>
	public float MinWaitBetweenSoundTests;

	private float _lastSoundVolumeTime;

	/// <summary>
	/// False for the whole of populateSettings, and true once every control holds a stored value.
	/// </summary>
	private bool _hasPopulatedSettings;

	public void Show() {
		gameObject.SetActive(true);
		populateSettings();
	}

	public void Hide() {
		gameObject.SetActive(false);
		// Hiding the panel asks GameUIRoot to work out again whether the cursor should be shown.
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}

	private void populateSettings() {
		_hasPopulatedSettings = false;
		
		InvertMouseToggle.isOn = Singleton<SettingsManager>.Instance.GetInvertMouse();
		// Min and max are set before the value, because a Slider clamps its value to the current
		// range and would otherwise cut the saved sensitivity.
		MouseSensitivitySlider.minValue = Singleton<SettingsManager>.Instance.MinMouseSensitivity;
		MouseSensitivitySlider.maxValue = Singleton<SettingsManager>.Instance.MaxMouseSensitivity;
		MouseSensitivitySlider.value = Singleton<SettingsManager>.Instance.GetMouseSensitivity();
		string[] screenResolutionOptions = Singleton<SettingsManager>.Instance.GetScreenResolutionStrings();
		List<Dropdown.OptionData> screenResolutionOptionDatas = new List<Dropdown.OptionData>();
		for (int i = 0; i < screenResolutionOptions.Length; ++i) {
			screenResolutionOptionDatas.Add(new Dropdown.OptionData(screenResolutionOptions[i]));
		}
		ScreenResolutionDropDown.options = screenResolutionOptionDatas;
		// Left as it is when the window size is not a listed resolution (-1), since the dropdown would
		// clamp -1 to the first resolution and apply it.
		int screenResolutionIndex = Singleton<SettingsManager>.Instance.GetCurrentScreenResolutionIndex();
		if (screenResolutionIndex >= 0) {
			ScreenResolutionDropDown.value = screenResolutionIndex;
		}
		
		string[] qualityOptions = QualitySettings.names;
		List<Dropdown.OptionData> qualityOptionDatas = new List<Dropdown.OptionData>();
		for (int i = 0; i < qualityOptions.Length; ++i) {
			qualityOptionDatas.Add(new Dropdown.OptionData(qualityOptions[i]));
		}
		QualityDropDown.options = qualityOptionDatas;
		// Shows the quality level that is live now, not the name stored in the settings.
		QualityDropDown.value = QualitySettings.GetQualityLevel();
		FullScreenToggle.isOn = Screen.fullScreen;

		// Resetting the timestamp means a volume handler that runs while the sliders are filled
		// plays no test sound for MinWaitBetweenSoundTests seconds.
		_lastSoundVolumeTime = Time.realtimeSinceStartup;
		
		SoundVolume.value = Singleton<SettingsManager>.Instance.GetSoundVolume();
		MusicVolume.value = Singleton<SettingsManager>.Instance.GetMusicVolume();
		CommentatorsVolume.value = Singleton<SettingsManager>.Instance.GetCommentatorVolume();
		SubtitlesToggle.isOn = Singleton<SettingsManager>.Instance.ShouldShowSubtitles();
		_hasPopulatedSettings = true;
	}

	public void OnReturnToGameClicked() {
		Hide();
	}

	public void OnResetGameDataClicked() {
		Singleton<GameFlowManager>.Instance.ResetMetagameProgress();
		Hide();
	}
	
	public void OnInvertMouseValueChanged() {
		if (_hasPopulatedSettings) {
			Singleton<SettingsManager>.Instance.SetInvertMouse(InvertMouseToggle.isOn);
		}
	}
	
	public void OnMouseSensitivityValueChanged() {
		if (_hasPopulatedSettings) {
			Singleton<SettingsManager>.Instance.SetMouseSensitivity(MouseSensitivitySlider.value);
		}
	}

	public void OnScreenResolutionChanged() {
		// A dropdown index beyond the list of Screen.resolutions is ignored, which keeps the
		// lookup in range.
		if (ScreenResolutionDropDown.value >= Screen.resolutions.Length) { return; }
		Resolution resolution = Screen.resolutions[ ScreenResolutionDropDown.value ];
		Singleton<SettingsManager>.Instance.SetResolution(resolution.width, resolution.height);
	}

	public void OnQualityValueChanged() {
		Singleton<SettingsManager>.Instance.SetQuality(QualityDropDown.value);
	}

	public void OnFullScreenToggleChanged() {
		// Full-screen mode is set directly on Screen and is not stored in SettingsData.
		Screen.fullScreen = FullScreenToggle.isOn;
	}

	public void OnSoundVolumeChanged() {
		Singleton<SettingsManager>.Instance.SetSoundVolume(SoundVolume.value);
		// The volume is saved on every call, but the test sound is limited. Example: with a wait
		// of 0.3, changes at t=10.0, 10.2 and 10.4 play sounds at 10.0 and 10.4 only.
		if (Time.realtimeSinceStartup > _lastSoundVolumeTime + MinWaitBetweenSoundTests) {
			_lastSoundVolumeTime = Time.realtimeSinceStartup;
			Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.SoundVolumeTest, 0f);
		}
	}

	public void OnMusicVolumeChanged() {
		Singleton<SettingsManager>.Instance.SetMusicVolume(MusicVolume.value);
	}

	public void OnCommentatorsVolumeChanged() {
		Singleton<SettingsManager>.Instance.SetCommentatorVolume(CommentatorsVolume.value);
		// Uses the same timestamp as the sound slider, so a test sound from either slider blocks
		// the other for the wait.
		if (Time.realtimeSinceStartup > _lastSoundVolumeTime + MinWaitBetweenSoundTests) {
			Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("VolumeRobotHello", 0f);
			_lastSoundVolumeTime = Time.realtimeSinceStartup;
		}
	}
	
	public void OnSubtitleValueChanged() {
		Singleton<SettingsManager>.Instance.SetShouldShowSubtitles(SubtitlesToggle.isOn);
	}

	public void OnTwitchEnemyLimitButtonClicked() {
		Singleton<GameUIRoot>.Instance.TwitchEnemySettingsMenu.Show();
	}
}
