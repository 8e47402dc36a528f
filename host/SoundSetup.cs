using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Sound and speech values the blank scene lacks: the speech table's resource name; one SpeakerDefinition per
/// SpeakerNames, each with a blank speech animator (off until its speaker talks; the scene's would animate a face);
/// and AudioLibrary clips named after their fields, each empty clip array given one such clip, so that the printed
/// sound names say what played and no array lookup finds nothing.
/// </summary>
public static class SoundSetup
{
	private class BlankSpeechAnimator : ISpeechAnimator
	{
	}

	public static void Configure()
	{
		SpeechAudioManager speech = UnityEngine.Object.FindObjectOfType<SpeechAudioManager>();
		speech.SpeechTablePathUnderAssets = "SpeechTable";
		speech.SpeakerDefinitions = Array.ConvertAll((SpeakerNames[])Enum.GetValues(typeof(SpeakerNames)), name => newSpeaker(name, speech.transform));

		AudioLibrary library = UnityEngine.Object.FindObjectOfType<AudioLibrary>();
		foreach (FieldInfo field in typeof(AudioLibrary).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.FieldType == typeof(AudioClipDefinition))
			{
				((AudioClipDefinition)field.GetValue(library)).Clip.name = field.Name;
			}
			else if (field.FieldType == typeof(AudioClipDefinition[]) && ((AudioClipDefinition[])field.GetValue(library)).Length == 0)
			{
				field.SetValue(library, new[] { new AudioClipDefinition { Clip = new AudioClip { name = field.Name } } });
			}
		}
	}

	private static SpeakerDefinition newSpeaker(SpeakerNames name, Transform parent)
	{
		ISpeechAnimator animator = PrefabSetup.Child(parent, name + "SpeechAnimator", Vector3.zero).gameObject.AddComponent<BlankSpeechAnimator>();
		animator.enabled = false;
		return new SpeakerDefinition { SpeakerName = name, SpeechAnimator = animator };
	}
}
