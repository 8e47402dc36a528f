using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Commentator, announcer and character speech with subtitles, read from the speech table (a TextAsset: a header
/// line, then rows of sequence name, speaker, sentence, split on tabs). A row with a name starts a sequence; a row
/// with an empty name adds the next sentence to the sequence above. A name given to several sequences has that many
/// variants: each play takes the first of the least-heard ones and counts it as heard. One-off clips and clips at a
/// transform speak the first sentence of such a variant.
/// A sentence lasts as long as its words take at the speaker's WordsPerMinute (a fallback when not set), in real time;
/// only an unpausable sequence goes on while the game is paused. Delays are in game time. A speaker named in the table
/// after a SpeakerNames value uses that SpeakerDefinition (animator, mixer group, subtitle colour); others use plain
/// values. The engine plays no sound, so each line spoken prints "[speech] Speaker 0.80: text" with its volume, as
/// "[sound]" lines do.
/// </summary>
public class SpeechAudioManager : Singleton<SpeechAudioManager>
{
	private class SpeechSentence
	{
		public string Speaker;
		public string Text;
	}

	private class SpeechSequence
	{
		public List<SpeechSentence> Sentences = new List<SpeechSentence>();
		public int ListenCount;
	}

	private const float FallbackWordsPerMinute = 150f;
	/// <summary>
	/// The engine's default max distance of an audio source; a clip at a transform multiplies it.
	/// </summary>
	private const float DefaultMaxDistance = 500f;

	public string SpeechTablePathUnderAssets;
	public SpeakerDefinition[] SpeakerDefinitions;
	public Text SubtitleText;

	private readonly Dictionary<string, List<SpeechSequence>> _sequences = new Dictionary<string, List<SpeechSequence>>();
	private readonly Dictionary<SpeakerNames, ISpeechAnimator> _speechAnimatorOverrides = new Dictionary<SpeakerNames, ISpeechAnimator>();
	private readonly List<WorldAudioSource> _worldAudioSources = new List<WorldAudioSource>();
	private AudioSource _sequenceAudioSource;

	/// <summary>
	/// Null when no sequence is playing or waiting for its delay; _sentenceIndex is -1 while it waits.
	/// </summary>
	private SpeechSequence _currentSequence;
	private int _sentenceIndex;
	private bool _isUnpausable;
	private float _sequenceStartTime;
	private float _sentenceTimeLeft;
	private ISpeechAnimator _speakingAnimator;
	private int _numOneOffClipsPlaying;

	public void Initialize()
	{
		_sequenceAudioSource = gameObject.AddComponent<AudioSource>();
		SubtitleText.gameObject.SetActive(false);
		parseSpeechTable();
		Singleton<GlobalEventManager>.Instance.AddEventListener("CommentatorVolumeChanged", onCommentatorVolumeChanged);
	}

	void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("CommentatorVolumeChanged", onCommentatorVolumeChanged);
	}

	private void parseSpeechTable()
	{
		string speechTableText = (Resources.Load(SpeechTablePathUnderAssets) as TextAsset).text;
		string[] lines = speechTableText.Split(Environment.NewLine.ToCharArray());
		SpeechSequence sequence = null;
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Trim().Length == 0)
			{
				continue;
			}
			string[] cells = lines[i].Split('\t');
			string name = cells[0].Trim();
			if (name.Length > 0)
			{
				List<SpeechSequence> variants;
				if (!_sequences.TryGetValue(name, out variants))
				{
					variants = new List<SpeechSequence>();
					_sequences[name] = variants;
				}
				sequence = new SpeechSequence();
				variants.Add(sequence);
			}
			if (sequence != null)
			{
				sequence.Sentences.Add(new SpeechSentence { Speaker = cells[1].Trim(), Text = cells[2].Trim() });
			}
		}
	}

	public SpeakerDefinition GetSpeakerDefinition(SpeakerNames speakerName)
	{
		return Array.Find(SpeakerDefinitions, definition => definition.SpeakerName == speakerName);
	}

	/// <summary>
	/// Until ClearSpeechAnimatorOverrides, the speaker's sentences animate this one instead of its definition's.
	/// </summary>
	public void SetSpeechAnimator(SpeakerNames speakerName, ISpeechAnimator speechAnimator)
	{
		_speechAnimatorOverrides[speakerName] = speechAnimator;
	}

	public void ClearSpeechAnimatorOverrides()
	{
		_speechAnimatorOverrides.Clear();
	}

	public bool HasSpeechWithNameVariant(string sequenceName)
	{
		return _sequences.ContainsKey(sequenceName);
	}

	/// <summary>
	/// How often the least-heard variant of the name has been heard; 0 for an unknown name.
	/// </summary>
	public int GetMinListenCountOfSequence(string sequenceName)
	{
		List<SpeechSequence> variants;
		return _sequences.TryGetValue(sequenceName, out variants) ? leastHeard(variants).ListenCount : 0;
	}

	/// <summary>
	/// True while a sequence sentence or a one-off clip is being spoken (not while a sequence waits for its delay).
	/// </summary>
	public bool IsAnyoneSpeaking()
	{
		return (_currentSequence != null && _sentenceIndex >= 0) || _numOneOffClipsPlaying > 0;
	}

	/// <summary>
	/// Stops the current sequence at once, then starts this one after the delay. The stopped one raises
	/// SpeechSentenceCancelled if it was mid-sentence and never SpeechSequenceFinished.
	/// </summary>
	public void PlaySequence(string sequenceName, bool isGlobalUnpausable, float delayTime)
	{
		StopCurrentSequence();
		List<SpeechSequence> variants;
		if (!_sequences.TryGetValue(sequenceName, out variants))
		{
			Debug.LogWarning("No speech sequence named " + sequenceName);
			return;
		}
		_currentSequence = leastHeard(variants);
		_isUnpausable = isGlobalUnpausable;
		_sentenceIndex = -1;
		_sequenceStartTime = Time.time + delayTime;
		if (delayTime <= 0f)
		{
			startNextSentence();
		}
	}

	public void StopCurrentSequence()
	{
		if (_currentSequence == null)
		{
			return;
		}
		bool wasSpeaking = _sentenceIndex >= 0;
		_currentSequence = null;
		if (wasSpeaking)
		{
			endSentence();
			Singleton<GlobalEventManager>.Instance.Dispatch("SpeechSentenceCancelled");
		}
	}

	public void PlayOneOffAudioClip(string clipName, float delay)
	{
		SpeechSentence sentence = takeClipSentence(clipName);
		playOneOff(clipName, sentence, sentence != null ? parseSpeakerName(sentence.Speaker) : null, delay);
	}

	/// <summary>
	/// onFinished is called offset seconds (game time) after the clip ends; a negative offset calls it before the end.
	/// </summary>
	public void PlayOneOffAudioClip(string clipName, SpeakerNames speakerName, float delay, Action onFinished, float offset)
	{
		SpeechSentence sentence = takeClipSentence(clipName);
		if (sentence != null)
		{
			sentence = new SpeechSentence { Speaker = speakerName.ToString(), Text = sentence.Text };
		}
		float length = playOneOff(clipName, sentence, speakerName, delay);
		if (onFinished != null)
		{
			Singleton<DelegateScheduler>.Instance.Schedule(onFinished, delay + length + offset);
		}
	}

	/// <summary>
	/// Never null: an unknown name gives a silent source that finishes at once. It is heard up to maxDistanceMultiplier
	/// times the default max distance.
	/// </summary>
	public WorldAudioSource PlayClipAtTransform(string speechName, Transform target, float delay, float maxDistanceMultiplier)
	{
		SpeechSentence sentence = takeClipSentence(speechName);
		WorldAudioSource source = WorldAudioSource.TakeFromPool(_worldAudioSources, transform);
		source.transform.position = target.position;
		playOnSource(source, sentence, sentence != null ? parseSpeakerName(sentence.Speaker) : null, delay, maxDistanceMultiplier);
		return source;
	}

	private float playOneOff(string clipName, SpeechSentence sentence, SpeakerNames? speakerName, float delay)
	{
		if (sentence == null)
		{
			Debug.LogWarning("No speech clip named " + clipName);
		}
		WorldAudioSource source = WorldAudioSource.TakeFromPool(_worldAudioSources, transform);
		float length = playOnSource(source, sentence, speakerName, delay, 1f);
		_numOneOffClipsPlaying++;
		source.SetDoneCallback(() => _numOneOffClipsPlaying--);
		return length;
	}

	private float playOnSource(WorldAudioSource source, SpeechSentence sentence, SpeakerNames? speakerName, float delay, float maxDistanceMultiplier)
	{
		SpeakerDefinition speaker = speakerName.HasValue ? GetSpeakerDefinition(speakerName.Value) : null;
		float length = sentence != null ? getSpeakingTime(sentence.Text, speaker) : 0f;
		float volume = Singleton<SettingsManager>.Instance.GetCommentatorVolume();
		string consoleLine = sentence != null ? "[speech] " + sentence.Speaker + " " + AudioManager.FormatVolume(volume) + ": " + sentence.Text : null;
		source.GetComponent<AudioSource>().maxDistance = DefaultMaxDistance * maxDistanceMultiplier;
		source.Play(consoleLine, null, speaker != null ? speaker.MixerGroup : null, 1f, volume, length, false, delay);
		return length;
	}

	/// <summary>
	/// The first sentence of the least-heard variant, which counts as heard; null for an unknown name.
	/// </summary>
	private SpeechSentence takeClipSentence(string clipName)
	{
		List<SpeechSequence> variants;
		if (!_sequences.TryGetValue(clipName, out variants))
		{
			return null;
		}
		SpeechSequence sequence = leastHeard(variants);
		sequence.ListenCount++;
		return sequence.Sentences[0];
	}

	private static SpeechSequence leastHeard(List<SpeechSequence> variants)
	{
		SpeechSequence least = variants[0];
		foreach (SpeechSequence variant in variants)
		{
			if (variant.ListenCount < least.ListenCount)
			{
				least = variant;
			}
		}
		return least;
	}

	private static SpeakerNames? parseSpeakerName(string speaker)
	{
		SpeakerNames speakerName;
		return Enum.TryParse(speaker, out speakerName) ? speakerName : (SpeakerNames?)null;
	}

	private static float getSpeakingTime(string text, SpeakerDefinition speaker)
	{
		int numWords = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
		float wordsPerMinute = speaker != null && speaker.WordsPerMinute > 0 ? speaker.WordsPerMinute : FallbackWordsPerMinute;
		return numWords * 60f / wordsPerMinute;
	}

	private void Update()
	{
		if (_currentSequence == null)
		{
			return;
		}
		if (_sentenceIndex < 0)
		{
			if (Time.time >= _sequenceStartTime)
			{
				startNextSentence();
			}
			return;
		}
		if (!_isUnpausable && Singleton<TimeManager>.Instance.IsGamePaused())
		{
			return;
		}
		_sentenceTimeLeft -= Time.unscaledDeltaTime;
		if (_sentenceTimeLeft > 0f)
		{
			return;
		}
		endSentence();
		if (_sentenceIndex + 1 < _currentSequence.Sentences.Count)
		{
			startNextSentence();
		}
		else
		{
			_currentSequence = null;
			Singleton<GlobalEventManager>.Instance.Dispatch("SpeechSequenceFinished");
		}
	}

	/// <summary>
	/// The first sentence counts the sequence as heard.
	/// </summary>
	private void startNextSentence()
	{
		_sentenceIndex++;
		if (_sentenceIndex == 0)
		{
			_currentSequence.ListenCount++;
		}
		SpeechSentence sentence = _currentSequence.Sentences[_sentenceIndex];
		bool isLastSentence = _sentenceIndex == _currentSequence.Sentences.Count - 1;
		SpeakerNames? speakerName = parseSpeakerName(sentence.Speaker);
		SpeakerDefinition speaker = speakerName.HasValue ? GetSpeakerDefinition(speakerName.Value) : null;
		_sentenceTimeLeft = getSpeakingTime(sentence.Text, speaker);

		_sequenceAudioSource.outputAudioMixerGroup = speaker != null ? speaker.MixerGroup : null;
		_sequenceAudioSource.volume = Singleton<SettingsManager>.Instance.GetCommentatorVolume();
		_sequenceAudioSource.Play();
		Console.WriteLine("[speech] " + sentence.Speaker + " " + AudioManager.FormatVolume(_sequenceAudioSource.volume) + ": " + sentence.Text);

		if (Singleton<SettingsManager>.Instance.ShouldShowSubtitles())
		{
			SubtitleText.text = sentence.Text;
			SubtitleText.color = speaker != null ? speaker.SubtitleColor : Color.white;
			SubtitleText.gameObject.SetActive(true);
		}

		_speakingAnimator = null;
		if (speakerName.HasValue && !_speechAnimatorOverrides.TryGetValue(speakerName.Value, out _speakingAnimator) && speaker != null)
		{
			_speakingAnimator = speaker.SpeechAnimator;
		}
		if (_speakingAnimator != null)
		{
			_speakingAnimator.enabled = true;
		}

		Singleton<GlobalEventManager>.Instance.Dispatch("SpeechSentenceStarted");
		if (isLastSentence)
		{
			Singleton<GlobalEventManager>.Instance.Dispatch("LastSpeechSentenceInSequenceStarted");
		}
	}

	private void endSentence()
	{
		_sequenceAudioSource.Stop();
		SubtitleText.gameObject.SetActive(false);
		if (_speakingAnimator != null)
		{
			_speakingAnimator.enabled = false;
			_speakingAnimator = null;
		}
	}

	private void onCommentatorVolumeChanged()
	{
		float commentatorVolume = Singleton<SettingsManager>.Instance.GetCommentatorVolume();
		_sequenceAudioSource.volume = commentatorVolume;
		WorldAudioSource.ApplyVolumeSettingToPool(_worldAudioSources, commentatorVolume);
	}
}
