using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays music and sound effects, each routed through its clip definition's mixer group. Effects play on pooled
/// WorldAudioSources at the sound volume times the given volume, after a delay in game time; music loops on one
/// source at the music volume. Both follow the volume settings as they change. An array gives one clip at random
/// (nothing when empty). The engine plays no sound, so each clip prints "[sound] Name 0.80" or "[music] Name 0.50".
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	private readonly List<WorldAudioSource> _worldAudioSources = new List<WorldAudioSource>();
	private AudioSource _musicSource;

	public void Initialize()
	{
		_musicSource = gameObject.AddComponent<AudioSource>();
		_musicSource.loop = true;
		Singleton<GlobalEventManager>.Instance.AddEventListener("SoundVolumeChanged", onSoundVolumeChanged);
		Singleton<GlobalEventManager>.Instance.AddEventListener("MusicVolumeChanged", onMusicVolumeChanged);
	}

	void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("SoundVolumeChanged", onSoundVolumeChanged);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("MusicVolumeChanged", onMusicVolumeChanged);
	}

	public void PlayMusicClip(AudioClipDefinition clip)
	{
		_musicSource.Stop();
		_musicSource.clip = clip.Clip;
		_musicSource.outputAudioMixerGroup = clip.MixerGroup;
		_musicSource.volume = Singleton<SettingsManager>.Instance.GetMusicVolume();
		_musicSource.Play();
		Console.WriteLine("[music] " + clip.Clip.name + " " + FormatVolume(_musicSource.volume));
	}

	public void PlayMusicClip(AudioClipDefinition[] clips)
	{
		if (clips.Length > 0)
		{
			PlayMusicClip(pickRandom(clips));
		}
	}

	public void StopMusic()
	{
		_musicSource.Stop();
	}

	public void PlayClipGlobal(AudioClipDefinition clip, float delay = 0f)
	{
		play(clip, transform.position, delay, false, 1f);
	}

	public void PlayClipGlobal(AudioClipDefinition[] clips, float delay)
	{
		if (clips.Length > 0)
		{
			PlayClipGlobal(pickRandom(clips), delay);
		}
	}

	public void PlayClipAtPosition(AudioClipDefinition[] clips, Vector3 position, float delay = 0f, bool loop = false, float volume = 1f)
	{
		if (clips.Length > 0)
		{
			play(pickRandom(clips), position, delay, loop, volume);
		}
	}

	/// <summary>
	/// The source is placed where the transform is when the call is made.
	/// </summary>
	public WorldAudioSource PlayClipAtTransform(AudioClipDefinition clip, Transform target, float delay, bool loop, float volume)
	{
		return play(clip, target.position, delay, loop, volume);
	}

	/// <summary>
	/// Null for an empty array.
	/// </summary>
	public WorldAudioSource PlayClipAtTransform(AudioClipDefinition[] clips, Transform target, float delay, bool loop = false, float volume = 1f)
	{
		return clips.Length > 0 ? PlayClipAtTransform(pickRandom(clips), target, delay, loop, volume) : null;
	}

	private WorldAudioSource play(AudioClipDefinition clip, Vector3 position, float delay, bool loop, float volume)
	{
		WorldAudioSource source = WorldAudioSource.TakeFromPool(_worldAudioSources, transform);
		source.transform.position = position;
		float soundVolume = Singleton<SettingsManager>.Instance.GetSoundVolume();
		string consoleLine = "[sound] " + clip.Clip.name + " " + FormatVolume(volume * soundVolume);
		source.Play(consoleLine, clip.Clip, clip.MixerGroup, volume, soundVolume, clip.Clip.length, loop, delay);
		return source;
	}

	private static AudioClipDefinition pickRandom(AudioClipDefinition[] clips)
	{
		return clips[UnityEngine.Random.Range(0, clips.Length)];
	}

	/// <summary>
	/// Volumes print with two decimals, as "0.80".
	/// </summary>
	public static string FormatVolume(float volume)
	{
		return volume.ToString("0.00", CultureInfo.InvariantCulture);
	}

	private void onSoundVolumeChanged()
	{
		WorldAudioSource.ApplyVolumeSettingToPool(_worldAudioSources, Singleton<SettingsManager>.Instance.GetSoundVolume());
	}

	private void onMusicVolumeChanged()
	{
		_musicSource.volume = Singleton<SettingsManager>.Instance.GetMusicVolume();
	}
}
