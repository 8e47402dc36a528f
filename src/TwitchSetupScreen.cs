/*
 * Twitch mode setup screen that sends the user to the login screen when not connected and
 * otherwise shows game options loaded from TwitchManager. The toggle and guaranteed-selection
 * slider write back to TwitchManager as they change, while the two coin sliders only update their
 * labels until Start Game commits them as rounded integers. Login success from the login screen
 * returns here, and logging out sends the user back to login.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchSetupScreen : MonoBehaviour
{
    public TwitchLoginScreen LoginScreen;

    public GameObject GameSetupScreen;

    public Text UsernameLabel;

    public Text SubscribersGuaranteedPercentageLabel;

    public Slider SubscribersGuaranteedSelectionSlider;

    public Toggle AudienceVotesOnUpgradesToggle;

    public Text NewViewerStartingCoinsLabel;

    public Slider NewViewerStartingCoinsSlider;

    public Text CoinsEarnedPerMinuteLabel;

    public Slider CoinsEarnedPerMinuteSlider;

    /// <summary>
    /// Time the options were last filled in; change callbacks within 0.1 s of it are ignored so
    /// populating the controls in showSetupScreen doesn't echo the loaded values back as user
    /// edits.
    /// </summary>
    private float _setupScreenEnterTime;

    public void Show()
    {
        base.gameObject.SetActive(true);
        if (Singleton<TwitchManager>.Instance.IsConnected())
        {
            showSetupScreen();
        }
        else
        {
            LoginScreen.Show();
            GameSetupScreen.SetActive(false);
        }
    }

    public void OnExitButtonClicked()
    {
        Singleton<TwitchManager>.Instance.LogOut();
        Hide();
        Singleton<GameUIRoot>.Instance.TwitchModeSidebar.Hide();
    }

    public void Hide()
    {
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// Exit and log out both end the Twitch session; exit also hides this screen and the sidebar,
    /// while log out stays here on the login form.
    /// </summary>
    public void OnLogOutButtonClicked()
    {
        Singleton<TwitchManager>.Instance.LogOut();
        GameSetupScreen.SetActive(false);
        LoginScreen.Show();
    }

    public void OnLoginSuccess()
    {
        showSetupScreen();
        // Command docs are initialized only after a fresh login, not when Show finds an existing
        // connection.
        Singleton<TwitchCommandDocsManager>.Instance.Initialize();
    }

    private void showSetupScreen()
    {
        LoginScreen.Hide();
        GameSetupScreen.SetActive(true);
        _setupScreenEnterTime = Time.time;
        UsernameLabel.text = Singleton<TwitchManager>.Instance.GetUserName();
        AudienceVotesOnUpgradesToggle.isOn = Singleton<TwitchManager>.Instance.GetAudienceVotesOnUpgrades();
        SubscribersGuaranteedSelectionSlider.value = Singleton<TwitchManager>.Instance.GetSubscribersGuaranteedSelection();
        CoinsEarnedPerMinuteSlider.value = Singleton<TwitchManager>.Instance.GetCoinsEarnedPerMinute();
        CoinsEarnedPerMinuteLabel.text = Singleton<TwitchManager>.Instance.GetCoinsEarnedPerMinute().ToString();
        NewViewerStartingCoinsSlider.value = Singleton<TwitchManager>.Instance.GetNewViewerStartingCoins();
        NewViewerStartingCoinsLabel.text = Singleton<TwitchManager>.Instance.GetNewViewerStartingCoins().ToString();
    }

    public void OnAudienceVotesOnUpgradeChanged()
    {
        if (Time.time - _setupScreenEnterTime > 0.1f)
        {
            Singleton<TwitchManager>.Instance.SetAudienceVotesOnUpgrades(AudienceVotesOnUpgradesToggle.isOn);
        }
    }

    public void OnSubscribersGuaranteedSelectionChanged()
    {
        if (Time.time - _setupScreenEnterTime > 0.1f)
        {
            Singleton<TwitchManager>.Instance.SetSubscribersGuaranteedSelection(SubscribersGuaranteedSelectionSlider.value);
        }
        // The label updates even during the 0.1 s guard; the slider value shows as a percentage,
        // e.g. 0.374 becomes 37%.
        SubscribersGuaranteedPercentageLabel.text = Mathf.RoundToInt(100f * SubscribersGuaranteedSelectionSlider.value) + "%";
    }

    public void OnCoinsEarnedPerMinuteSliding()
    {
        CoinsEarnedPerMinuteLabel.text = CoinsEarnedPerMinuteSlider.value.ToString();
    }

    public void OnNewViewerStartingCoinsSliding()
    {
        NewViewerStartingCoinsLabel.text = NewViewerStartingCoinsSlider.value.ToString();
    }

    public void OnStartGameClicked()
    {
        // Coin sliders are read only here, rounded to whole coins, e.g. 12.6 becomes 13.
        Singleton<TwitchManager>.Instance.SetCoinsEarnedPerMinute(Mathf.RoundToInt(CoinsEarnedPerMinuteSlider.value));
        Singleton<TwitchManager>.Instance.SetNewViewerStartingCoins(Mathf.RoundToInt(NewViewerStartingCoinsSlider.value));
        Singleton<GameFlowManager>.Instance.StartTwitchModeGame();
    }

    public void OnEnemyConfigButtonClicked()
    {
        Singleton<GameUIRoot>.Instance.TwitchEnemySettingsMenu.Show();
    }
}
