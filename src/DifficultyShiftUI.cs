/*
 * Pops up a banner when endless mode reaches a new difficulty tier, styled from the current tier
 * description, with a horn and a spoken announcement; the Animator's finish event hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyShiftUI : MonoBehaviour
{
    public Image DifficultyImage;

    public Image BgGlow;

    public float SoundDelay;

    /// <summary>
    /// Last tier announced; a call while the current tier still matches it does nothing, and Reset
    /// sets it back to None.
    /// </summary>
    private DifficultyTier _lastTierShown;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Reset()
    {
        _lastTierShown = DifficultyTier.None;
        Hide();
    }

    public void ShowDifficultyShift()
    {
        EndlessTierDescription currentDifficultyDescription = Singleton<EndlessModeManager>.Instance.GetCurrentDifficultyDescription();
        if (_lastTierShown != currentDifficultyDescription.Tier)
        {
            _lastTierShown = currentDifficultyDescription.Tier;
            gameObject.SetActive(true);
            GetComponent<Animator>().Play("Intro", 0, 0f);
            DifficultyImage.sprite = currentDifficultyDescription.LabelSprite;
            BgGlow.color = currentDifficultyDescription.TextColor;
            Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
            Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.DifficultyShiftHorn, SoundDelay);
            // Speech starts one second after the horn, using the sequence named "Difficulty" plus
            // the tier's enum name.
            Singleton<SpeechAudioManager>.Instance.PlaySequence("Difficulty" + currentDifficultyDescription.Tier, true, SoundDelay + 1f);
        }
    }

    public void OnAnimationFinished()
    {
        Hide();
    }
}
