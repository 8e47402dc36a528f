/*
 * Checks speech sequences and sound and music volumes against the live singletons after a fresh
 * boot. The constructor subscribes one listener per speech event name, and each listener appends
 * its name to a shared list, so every test can compare the exact order in which events fired.
 * Tests start sequences with scripted steps or direct calls, advance time with waits, then read
 * the subtitle text, the speaker's animator, the listen counts and AudioSource volumes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Job 16: speech sequences, their events, listen counts and variants; sound and music volumes.</summary>
public class SoundTests : GameTest {
	/// <summary>
	/// Filled in firing order by the listeners added in the constructor; xUnit makes a new instance
	/// per test, so each test starts with an empty list.
	/// </summary>
	private readonly List<string> _heard = new List<string>();

	public SoundTests() {
		// Listeners are added only after Boot, so events raised while booting are never recorded.
		Boot();
		foreach (string name in new[] { "SpeechSentenceStarted", "SpeechSentenceCancelled", "LastSpeechSentenceInSequenceStarted", "SpeechSequenceFinished" }) {
			// A foreach gives each pass its own variable, so each lambda records its own event
			// name rather than the last one.
			Singleton<GlobalEventManager>.Instance.AddEventListener(name, () => _heard.Add(name));
		}
	}

	private static SpeechAudioManager Speech => Singleton<SpeechAudioManager>.Instance;

	[Fact]
	public void Sequence_SpeaksItsSentencesInOrderWithSubtitlesAndEvents_AndCountsAsHeard() {
		// Read before playing so the same animator can be checked while the emperor speaks and
		// again after the sequence ends.
		Behaviour emperorAnimator = Speech.GetSpeakerDefinition(SpeakerNames.Emperor).SpeechAnimator;
		// Right after this call the first sentence is already on screen, one start event has
		// fired, and the sequence already counts as heard once.
		Do("call SpeechAudioManager.PlaySequence EmperorSpeech1 true 0");
		Assert.Equal("Humans, fight well and entertain me.", Speech.SubtitleText.text);
		Assert.True(emperorAnimator.enabled);
		Assert.Equal(new[] { "SpeechSentenceStarted" }, _heard);
		Assert.Equal(1, Speech.GetMinListenCountOfSequence("EmperorSpeech1"));

		// The 2.8 seconds reach the second sentence; the further 3 pass its end, after which its
		// start, the last-sentence event and the finish have fired in that order.
		Do("wait 2.8");
		Assert.Equal("Now, my robots, come down and fight.", Speech.SubtitleText.text);
		Do("wait 3");
		Assert.Equal(new[] { "SpeechSentenceStarted", "SpeechSentenceStarted", "LastSpeechSentenceInSequenceStarted", "SpeechSequenceFinished" }, _heard);
		Assert.False(Speech.SubtitleText.gameObject.activeSelf);
		Assert.False(emperorAnimator.enabled);
		Assert.False(Speech.IsAnyoneSpeaking());
		// Still 1, so finishing does not count the sequence a second time.
		Assert.Equal(1, Speech.GetMinListenCountOfSequence("EmperorSpeech1"));
	}

	[Fact]
	public void Variants_EachPlayTakesTheFirstLeastHeard_AndTheMinCountIsTheLeastHeard() {
		var spoken = new List<string>();
		for (int i = 0; i < 3; i++) {
			// i / 2 gives 0, 0, 1: both variants start unheard, and the minimum reaches 1 only
			// once each has played.
			Assert.Equal(i / 2, Speech.GetMinListenCountOfSequence("GenericVictory"));
			// Each play takes the first variant with the lowest count: the first, then the second
			// (the first is now at 1), then the first again when both tie at 1.
			Speech.PlaySequence("GenericVictory", false, 0f);
			spoken.Add(Speech.SubtitleText.text);
		}
		Assert.Equal(new[] { "The human wins this round.", "Another victory for the human.", "The human wins this round." }, spoken);
		Assert.Equal(1, Speech.GetMinListenCountOfSequence("GenericVictory"));
		Assert.False(Speech.HasSpeechWithNameVariant("NoSuchSequence"));
		// An unknown name has no variants and reports 0 rather than failing.
		Assert.Equal(0, Speech.GetMinListenCountOfSequence("NoSuchSequence"));
	}

	[Fact]
	public void StoppedOrReplacedSequence_IsCancelledMidSentence_AndNeverFinishes() {
		Speech.PlaySequence("EmperorSpeech1", true, 0f);
		Speech.StopCurrentSequence();
		// This sequence, given 1 as its last argument, is replaced by the next call before any
		// sentence starts, so it adds no event and its listen count stays 0.
		Speech.PlaySequence("GenericDefeat", false, 1f);
		Speech.PlaySequence("AnnounceVictory", false, 0f);
		// AnnounceVictory alone runs to its end, adding start, last-sentence and finish after the
		// earlier cancel.
		Do("wait 6");
		Assert.Equal(new[] { "SpeechSentenceStarted", "SpeechSentenceCancelled",
			"SpeechSentenceStarted", "LastSpeechSentenceInSequenceStarted", "SpeechSequenceFinished" }, _heard);
		Assert.Equal(0, Speech.GetMinListenCountOfSequence("GenericDefeat"));
	}

	[Fact]
	public void SoundAndMusicVolumes_FollowTheSettings() {
		AudioClipDefinition clip = Singleton<AudioLibrary>.Instance.LiftTravel;
		AudioSource sound = Singleton<AudioManager>.Instance.PlayClipAtTransform(clip, Speech.transform, 0f, true, 0.5f).GetComponent<AudioSource>();
		Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.CombatMusic);
		// Music is read from the AudioManager's own AudioSource.
		AudioSource music = Singleton<AudioManager>.Instance.GetComponent<AudioSource>();
		Assert.Equal(0.5f, sound.volume, 3);
		Assert.Equal(0.7f, music.volume, 3);

		Singleton<SettingsManager>.Instance.SetSoundVolume(0.4f);
		Singleton<SettingsManager>.Instance.SetMusicVolume(0.2f);
		// The expected values fit the sound scaling its own 0.5 by the setting, 0.5 × 0.4 = 0.2,
		// while music takes the setting itself, 0.7 before and 0.2 after.
		Assert.Equal(0.2f, sound.volume, 3);
		Assert.Equal(0.2f, music.volume, 3);
	}
}
