/*
 * Serializable settings for one speaker: voice, words per minute, audio source, mixer group,
 * speech animator and subtitle colour, which is white by default.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class SpeakerDefinition
{
	public SpeakerNames SpeakerName;
	public string Voice;
	public int WordsPerMinute;
	public AudioSource AudioSource;
    public AudioMixerGroup MixerGroup;
	public ISpeechAnimator SpeechAnimator;
	public Color SubtitleColor = Color.white;
}
