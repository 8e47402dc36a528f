/*
 * Login form for Twitch: Show clears the fields and, once, subscribes to the global login success
 * and failure events. The login button or Enter hands the username and token to TwitchManager and
 * shows a spinner until one of those events answers. Failures and empty fields pop a scaled-in
 * error message and restore the button, while success hands control to the setup screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchLoginScreen : MonoBehaviour
{
    public InputField UsernameInput;

    public InputField AuthTokenInput;

    public GameObject LoginFailedMessage;

    /// <summary>
    /// Tween settings for scaling the failure message up from FailedMessageStartScale to full size.
    /// </summary>
    public ITweenHash FailedMessageHash;

    public float FailedMessageStartScale;

    public GameObject LoadingSpinner;

    public GameObject LoginButton;

    public TwitchSetupScreen SetupScreen;

    /// <summary>
    /// Guards listener registration so repeated Show calls don't add duplicate handlers.
    /// </summary>
    private bool _hasSubscribedToEvents;

    public void Show()
    {
        base.gameObject.SetActive(true);
        LoginFailedMessage.SetActive(false);
        LoadingSpinner.SetActive(false);
        LoginButton.SetActive(true);
        UsernameInput.text = string.Empty;
        AuthTokenInput.text = string.Empty;
        UsernameInput.ActivateInputField();
        if (!_hasSubscribedToEvents)
        {
            _hasSubscribedToEvents = true;
            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.TwitchLoginSuccess, onLoginSuccess);
            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.TwitchLoginFailed, onLoginFailed);
        }
    }

    public void Hide()
    {
        base.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Keyboard shortcuts apply only while the cursor is enabled; Tab swaps focus between the
        // two fields and does nothing when neither is focused.
        if (Singleton<InputManager>.Instance.IsCursorEnabled())
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnLoginClicked();
            }
            else if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (UsernameInput.isFocused)
                {
                    AuthTokenInput.ActivateInputField();
                }
                else if (AuthTokenInput.isFocused)
                {
                    UsernameInput.ActivateInputField();
                }
            }
        }
    }

    public void OnLoginClicked()
    {
        // An empty username or token fails locally without contacting TwitchManager.
        if (string.IsNullOrEmpty(UsernameInput.text) || string.IsNullOrEmpty(AuthTokenInput.text))
        {
            showFailedMessage();
        }
        else
        {
            LoadingSpinner.SetActive(true);
            LoginButton.SetActive(false);
            LoginFailedMessage.SetActive(false);
            Singleton<TwitchManager>.Instance.LogIn(UsernameInput.text, AuthTokenInput.text);
        }
    }

    private void onLoginSuccess()
    {
        LoadingSpinner.SetActive(false);
        LoginButton.SetActive(true);
        SetupScreen.OnLoginSuccess();
    }

    private void onLoginFailed()
    {
        showFailedMessage();
    }

    private void showFailedMessage()
    {
        LoginFailedMessage.SetActive(true);
        // Scale is reset before tweening so the pop-in replays on every failure.
        LoginFailedMessage.transform.localScale = Vector3.one * FailedMessageStartScale;
        LoginFailedMessage.GetComponent<ITweenMover>().ScaleTo(Vector3.one, FailedMessageHash, null);
        LoadingSpinner.SetActive(false);
        LoginButton.SetActive(true);
    }
}
