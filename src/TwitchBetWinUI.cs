/*
 * Plays the bet-payout screen. It shows the winning bet and the pool, then a coroutine pops winner
 * names up one at a time at random spots in a container, each sized by its share of the largest
 * win. With no winners it shows a shrinking no-winner banner instead. After a closing pause it
 * destroys the spawned names and hides itself, and GetTotalTimeEstimate repeats the coroutine's
 * timing so that callers can predict its length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TwitchBetWinUI : MonoBehaviour {
    public Text PrizePoolNumberLabel;
    public Text WinningBetIDLabel;
    public RectTransform UsernameContainer;
    public ITweenMover NoWinnerDisplay;
    public ITweenHash NoWinnersScaleHash;

    public TwitchBetWinUsername UsernamePrefab;
    public float WaitTimeBeforeDistributingPrizePool;
    public float WaitTimeAfterDistributingPrizePool;
    
    public float MaxTimeToShowBetWins;
    public int MaxBetWinsToShow;
    public float MaxWaitTimeBetweenWinDisplays;

    public float MaxScale;
    public float MinScaleMultiplier = 0.25f;
    
    int _coinsNotDistributed;

    /// <summary>
    /// The object is activated first because Unity cannot start a coroutine on an inactive object.
    /// </summary>
    public void Show(List<TwitchBet> winAmounts, string winningBetID, int totalPrizePool){
        gameObject.SetActive(true);

        WinningBetIDLabel.text = winningBetID;
        _coinsNotDistributed = totalPrizePool;
        PrizePoolNumberLabel.text = totalPrizePool.ToString();
        NoWinnerDisplay.gameObject.SetActive(false);
        
        StartCoroutine(ShowWinners(winAmounts));
    }

    public void Hide(){
        gameObject.SetActive(false);
    }

    public float GetTotalTimeEstimate(int numBets){
        int numBetWinsToShow = Mathf.Min(numBets, MaxBetWinsToShow);
        // The display budget is split over the names shown and then capped. With a budget of 5, a
        // cap of 1 and 10 names, each name waits 0.5 s; with 2 names the wait is capped at 1 s.
        // ShowWinners uses the same formula.
        float waitTimeBetweenWinDisplays = Mathf.Min(MaxWaitTimeBetweenWinDisplays, MaxTimeToShowBetWins / numBetWinsToShow);
        
        return WaitTimeBeforeDistributingPrizePool + WaitTimeAfterDistributingPrizePool + waitTimeBetweenWinDisplays * numBetWinsToShow;
    }

    IEnumerator ShowWinners(List<TwitchBet> winAmounts){
        yield return new WaitForSeconds(WaitTimeBeforeDistributingPrizePool);

        int numBetWinsToShow = Mathf.Min(winAmounts.Count, MaxBetWinsToShow);
        float waitTimeBetweenWinDisplays = Mathf.Min(MaxWaitTimeBetweenWinDisplays, MaxTimeToShowBetWins / numBetWinsToShow);
        
        if(numBetWinsToShow == 0) {
            NoWinnerDisplay.gameObject.SetActive(true);
            // The banner starts at four times its size and tweens down to normal size.
            NoWinnerDisplay.transform.localScale = 4 * Vector3.one;
            NoWinnerDisplay.ScaleTo(Vector3.one, NoWinnersScaleHash, null);
        } else {
            int maxWinAmount = 0;

            // The maximum is taken over every winner, not only the ones shown, so each scale is
            // relative to the top win.
            for( int i = 0; i < winAmounts.Count; i++) {
                if(winAmounts[i].BetAmount > maxWinAmount) {
                    maxWinAmount = winAmounts[i].BetAmount;
                }
            }

            // Names are shown in list order, and entries past numBetWinsToShow are skipped.
            for( int i = 0; i < MaxBetWinsToShow && i < numBetWinsToShow; i++){
                TwitchBet bet = winAmounts[i];
                
                // For example, 30 against a top win of 200 gives 0.15, which is raised to the
                // default floor of 0.25.
                float targetScaleMultiplier = (float)bet.BetAmount / maxWinAmount;
                
                if(targetScaleMultiplier < MinScaleMultiplier){
                    targetScaleMultiplier = MinScaleMultiplier;
                }

                TwitchBetWinUsername usernameDisplay = Instantiate(UsernamePrefab);
                usernameDisplay.transform.SetParent(UsernameContainer, false);
                // Each name is offset up to half the container's width and half its height in
                // either direction from the container's origin.
                usernameDisplay.GetComponent<RectTransform>().anchoredPosition = new Vector2(Random.Range(-UsernameContainer.rect.width/2, UsernameContainer.rect.width/2), Random.Range(-UsernameContainer.rect.height/2, UsernameContainer.rect.height/2));
                usernameDisplay.Show(bet.UserName, MaxScale * targetScaleMultiplier, bet.BetAmount);

                yield return new WaitForSeconds(waitTimeBetweenWinDisplays);
            }
        }

        yield return new WaitForSeconds(WaitTimeAfterDistributingPrizePool);

        // Spawned names are removed before hiding, so the next Show starts with an empty
        // container.
        TransformUtils.DestroyAllChildren(UsernameContainer);
        Hide();
    }
}
