/*
 * Fills one high-score row with rank, name and level reached, coloured by that level's tier. It
 * can also hide the row and show it later with an intro animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndlessHighScoreDisplay : MonoBehaviour
{
    public Text LevelReachedLabel;
    public Text HumanNameLabel;
    public float WaitBeforeShowingPlayerName;

    private float _timeToAnimateIn;

    public void Populate(int rank, HighScoreData highScoreData)
    {
        // A negative value means no reveal is pending; Update acts only while it is positive.
        _timeToAnimateIn = -1f;
        LevelReachedLabel.text = highScoreData.LevelReached.ToString();
        // LevelReached - 1 is passed as the number of levels won: reaching level 5 means 4 wins,
        // which selects the tier for level 5.
        EndlessTierDescription tierDescription = Singleton<EndlessModeManager>.Instance.GetNextLevelDifficultyTierDescription(highScoreData.LevelReached - 1);
        if (tierDescription != null)
        {
            LevelReachedLabel.color = tierDescription.TextColor;
        }
        HumanNameLabel.text = rank + ". " + highScoreData.HumanFacts.GetFullName();
    }

    public void PlayPlayerIntro()
    {
        LevelReachedLabel.gameObject.SetActive(false);
        HumanNameLabel.gameObject.SetActive(false);

        _timeToAnimateIn = Time.time + WaitBeforeShowingPlayerName;
    }

    private void Update()
    {
        if (_timeToAnimateIn > 0f && Time.time > _timeToAnimateIn)
        {
            _timeToAnimateIn = -1f;
            LevelReachedLabel.gameObject.SetActive(true);
            HumanNameLabel.gameObject.SetActive(true);
            GetComponent<Animator>().Play("Intro", 0, 0f);
        }
    }
}
