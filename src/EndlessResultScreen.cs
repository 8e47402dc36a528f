/*
 * Shows the endless results at the end of a run: a ranked high-score list with the player's entry
 * given an intro, an extra row when that entry falls below the listed rows, and the player's name,
 * level and tier. Show fills in the data at once, but the intro and the Twitch bet settlement wait
 * for the given delay. Both buttons act only while the screen is showing; they hide it, re-enable
 * the Esc menu and reset the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndlessResultScreen : MonoBehaviour
{
    public EndlessHighScoreDisplay[] HighScoreDisplays;
    public EndlessHighScoreDisplay NotTopDisplay;
    public Text HumanNameLabel;
    public Text LevelReachedLabel;
    public Text DifficultyLabel;

    private bool _isShowing;
    private DifficultyTier _difficultyTierReached;

    public void Show(HighScoreData ourHighScore, float waitTimeBeforeShowing)
    {
        _isShowing = true;
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
        _difficultyTierReached = Singleton<EndlessModeManager>.Instance.GetCurrentDifficultyTier();
        populateData(ourHighScore);
        Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(true);
        if (waitTimeBeforeShowing > 0)
        {
            // Invoke works by method name. A delay of zero or less runs the method at once
            // instead.
            Invoke("playIntroAndSettleTwitchBet", waitTimeBeforeShowing);
        }
        else
        {
            playIntroAndSettleTwitchBet();
        }
    }

    private void playIntroAndSettleTwitchBet()
    {
        GetComponent<Animator>().Play("Intro", 0, 0f);
        Singleton<TwitchBettingManager>.Instance.SettleGameOverBetAndGetUIWaitTime(_difficultyTierReached);
    }

    public void Hide()
    {
        _isShowing = false;
        GetComponent<Animator>().Play("Idle", 0, 0f);
        gameObject.SetActive(true);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }

    public bool IsShowing()
    {
        return _isShowing;
    }

    private void populateData(HighScoreData ourHighScore)
    {
        List<HighScoreData> highScores = Singleton<GameDataManager>.Instance.GetHighScores();
        for (int i = 0; i < HighScoreDisplays.Length; i++)
        {
            EndlessHighScoreDisplay display = HighScoreDisplays[i];
            if (i < highScores.Count)
            {
                display.gameObject.SetActive(true);
                display.Populate(i + 1, highScores[i]);
                display.GetComponent<Animator>().Play("Idle", 0, 0f);
                // The comparison is by reference, so only the object passed to Show gets the
                // player intro, not another score with the same values.
                if (highScores[i] == ourHighScore)
                {
                    display.PlayPlayerIntro();
                }
            }
            else
            {
                display.gameObject.SetActive(false);
            }
        }

        // IndexOf gives -1 when our score is not in the list, which keeps NotTopDisplay hidden. An
        // index past the last row shows the true rank: index 12 shows rank 13.
        int ourHighScoreIndex = highScores.IndexOf(ourHighScore);
        if (ourHighScoreIndex >= HighScoreDisplays.Length)
        {
            NotTopDisplay.gameObject.SetActive(true);
            NotTopDisplay.Populate(ourHighScoreIndex + 1, ourHighScore);
            NotTopDisplay.PlayPlayerIntro();
        }
        else
        {
            NotTopDisplay.gameObject.SetActive(false);
        }

        HumanNameLabel.text = ourHighScore.HumanFacts.GetFullName();
        LevelReachedLabel.text = ourHighScore.LevelReached.ToString();
        // Uses the same conversion from level to levels won as the row display: LevelReached - 1.
        EndlessTierDescription nextTier = Singleton<EndlessModeManager>.Instance.GetNextLevelDifficultyTierDescription(ourHighScore.LevelReached - 1);
        DifficultyLabel.text = nextTier.TierDescription;
        DifficultyLabel.color = nextTier.TextColor;
    }

    public void OnNextHumanClicked()
    {
        // The guard stops a second click from resetting the game again after the screen is hidden.
        if (_isShowing)
        {
            Hide();
            Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(false);
            Singleton<GameFlowManager>.Instance.ResetGameAndSpawnHuman();
        }
    }

    public void OnMainMenuClicked()
    {
        if (_isShowing)
        {
            Hide();
            Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(false);
            Singleton<GameFlowManager>.Instance.ResetGameToStart();
            Singleton<GameFlowManager>.Instance.ShowTitleScreen();
        }
    }
}
