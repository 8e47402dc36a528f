using UnityEngine;

/// <summary>
/// Base of the components that animate a speaker's face while it talks (a class despite the I, so the inspector can
/// hold one). SpeechAudioManager switches `enabled` on when the speaker starts a sentence and off when it ends;
/// cutscenes switch it too (the Emperor's, around his landing and speeches), and the latest switch holds.
/// </summary>
public abstract class ISpeechAnimator : MonoBehaviour
{
}
