/*
 * Sidebar panel for Twitch mode; Show and Hide just toggle its GameObject active state.
 */
using UnityEngine;

public class TwitchModeSidebar : MonoBehaviour
{
    public RectTransform SelectedUserNameHolder;

    public Vector2 UsernameSpacing;

    public void Show()
    {
        base.gameObject.SetActive(true);
    }

    public void Hide()
    {
        base.gameObject.SetActive(false);
    }
}
