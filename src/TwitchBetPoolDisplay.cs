/*
 * Shows a vertical list of bet options, one display per bet name, and keeps it in step with global
 * events. On its first Show it builds the name-to-display map and subscribes to refresh, clear and
 * game-restart events, plus an optional interest event. The event names and the bet list come from
 * virtual methods that a subclass supplies. Each refresh reuses or creates a display per name,
 * sets its amount and places it by index, then asks the owning group to lay out again. The group
 * can read back this list's height and digit overflow, and a pool-interest event briefly flashes a
 * percentage label.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TwitchBetPoolDisplay : MonoBehaviour {
    public GameObject BetLabel;
    public TwitchBetAlternativeDisplay BetAlternativePrefab;
    public RectTransform topBetDisplayAnchor;
    public Vector2 betDisplaySpacing;

    public ITweenMover BetPoolIncreaseLabel;
    public ITweenHash BetPoolIncraseScaleHash;
    public float BetPoolInterestDisplayTime;
    public Text BetPoolPercentageLabel;

    /// <summary>
    /// Label length above which GetNumBetDigitsAboveMax starts reporting overflow.
    /// </summary>
    public int DigitsBeforeScootingToLeft;
    
    /// <summary>
    /// Stays null until the first Show creates it; the public getters below treat null as an empty
    /// list.
    /// </summary>
    Dictionary<string, TwitchBetAlternativeDisplay> _betDisplays;
    /// <summary>
    /// Makes subscription happen once; Hide does not unsubscribe, so the listeners stay attached
    /// while the object is hidden.
    /// </summary>
    bool _hasAddedListeners = false;

    TwitchBetPoolDisplayGroup _groupOwner;

	/// <summary>
	/// Cleared on every Show so the group can place this display again after it reappears.
	/// </summary>
	bool _hasHadInitialPositionSet = false;
    
    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show() {
        gameObject.SetActive(true);
		_hasHadInitialPositionSet = false;
        
        if(!_hasAddedListeners){
            _hasAddedListeners = true;
            _betDisplays = new Dictionary<string, TwitchBetAlternativeDisplay>();
            
            Singleton<GlobalEventManager>.Instance.AddEventListener(getEventToRefreshDisplaysFor(), refreshBetDisplays);
            Singleton<GlobalEventManager>.Instance.AddEventListener(getEventToClearDisplaysFor(), clearDisplays);
            Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", onGameRestarted);

            string interestEventName = getBetPoolInterestAddedEventName();
            if(interestEventName != null){
                Singleton<GlobalEventManager>.Instance.AddEventListener<float>(interestEventName, onBetPoolInterestAdded);
            }
        }
        
        // Runs on every Show, not just the first, so the displays match the current bets.
        refreshBetDisplays();

        // Hides a percentage label that may have been left visible from before.
        if(BetPoolIncreaseLabel != null){
            BetPoolIncreaseLabel.gameObject.SetActive(false);
        }
    }

    public void SetGroupOwner(TwitchBetPoolDisplayGroup groupOwner){
        _groupOwner = groupOwner;
    }
    
    /// <summary>
    /// Subclasses must override this and the next two methods, because Show calls them and the base
    /// versions throw.
    /// </summary>
    protected virtual string getEventToRefreshDisplaysFor(){
        throw new System.NotImplementedException("override this in subclasses!");
    }

    protected virtual string getEventToClearDisplaysFor(){
        throw new System.NotImplementedException("override this in subclasses!");
    }
    
    protected virtual List<TwitchBetAlternative> getBetAlternatives(){
        throw new System.NotImplementedException("override this in subclasses!");
    }

    /// <summary>
    /// Returning null, as the base does, skips the interest listener.
    /// </summary>
    protected virtual string getBetPoolInterestAddedEventName(){
        return null;
    }

    /// <summary>
    /// In Twitch mode a restart keeps the current displays; in every other mode they are cleared.
    /// </summary>
    void onGameRestarted(){
        if(Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch) {
            return;
        }
        
        clearDisplays();
    }
    
    void clearDisplays() {
        foreach(TwitchBetAlternativeDisplay betDisplay in _betDisplays.Values) {
            Destroy(betDisplay.gameObject);
        }

        _betDisplays.Clear();
        // The header label is hidden along with the list, and the group is told to lay out again
        // because the height is now zero.
        BetLabel.SetActive(false);

        if(_groupOwner != null) {
            _groupOwner.RefreshLayout();
        }
    }
    
    void refreshBetDisplays() {
        List<TwitchBetAlternative> betAlternatives = getBetAlternatives();

        // Index i sets the slot: with spacing (0,-40), the third alternative (i = 2) goes to the
        // anchor plus (0,-80). Names missing from the list keep their display and their old slot
        // until a clear.
        for( int i = 0; i < betAlternatives.Count; i++ ) {
            TwitchBetAlternativeDisplay display = getOrCreateBetDisplay(betAlternatives[i].BetName);
            display.SetBetAmount(betAlternatives[i].BetAmount);
            display.MoveTo(topBetDisplayAnchor.anchoredPosition + betDisplaySpacing * i);
        }
        
        BetLabel.SetActive(betAlternatives.Count > 0);

        if(_groupOwner != null) {
            _groupOwner.RefreshLayout();
        }
    }

    /// <summary>
    /// Keeps one display per bet name; a new one is parented without keeping its world position, so
    /// it follows this rect's layout.
    /// </summary>
    TwitchBetAlternativeDisplay getOrCreateBetDisplay(string betName){
        if(_betDisplays.ContainsKey(betName)){
            return _betDisplays[betName];
        }
        
        TwitchBetAlternativeDisplay newDisplay = Instantiate(BetAlternativePrefab);
        newDisplay.transform.SetParent(transform, false);
        newDisplay.Initialize(betName);
        _betDisplays[betName] = newDisplay;

        return newDisplay;
    }

    /// <summary>
    /// Counts every display, shown or not, so 3 displays with spacing y of -40 give 120.
    /// </summary>
    public float GetHeightOfChildren() {
        if(_betDisplays == null) {
            return 0;
        }
        
        return _betDisplays.Count * Mathf.Abs(betDisplaySpacing.y);
    }

    public int GetNumBetDigitsAboveMax() {
        int maxDigits = 0;

        if(_betDisplays != null) {
            foreach(TwitchBetAlternativeDisplay display in _betDisplays.Values) {
                // Measures the label's character count, so any sign or separator in the text
                // counts as a digit. With a threshold of 3, a longest label of "12345" returns 2.
                maxDigits = Mathf.Max(maxDigits, display.BetAmountLabel.text.Length);
            }
        }

        if(maxDigits > DigitsBeforeScootingToLeft) {
            return maxDigits - DigitsBeforeScootingToLeft;
        }

        return 0;
    }

	public bool HasHadInitialPositionSet(){
		return _hasHadInitialPositionSet;
	}

	public void SetInitialPosition(Vector2 anchoredPos){
		this.GetComponent<RectTransform>().anchoredPosition = anchoredPos;
		_hasHadInitialPositionSet = true;
	}

    void onBetPoolInterestAdded(float interestMultiplier){
        if(_betDisplays == null || _betDisplays.Count == 0){
            return;
        }

        // A multiplier of 1.25 gives "+25%".
        BetPoolPercentageLabel.text = "+" + Mathf.RoundToInt((interestMultiplier - 1) * 100) + "%";
        BetPoolIncreaseLabel.gameObject.SetActive(true);
        // Starts at three times its size and tweens down to normal size.
        BetPoolIncreaseLabel.transform.localScale = 3 * Vector3.one;
        BetPoolIncreaseLabel.ScaleTo(Vector3.one, BetPoolIncraseScaleHash, null);
        // Invoke finds the method by its name string, so renaming hideBetPoolInterestAddedLabel
        // would break the delayed hide.
        Invoke("hideBetPoolInterestAddedLabel", BetPoolInterestDisplayTime);
    }

    void hideBetPoolInterestAddedLabel(){
        BetPoolIncreaseLabel.gameObject.SetActive(false);
    }
}
