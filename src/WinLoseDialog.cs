/*
 * End-of-game banner that swaps its title text and colours for a win or a loss; only the loss view
 * shows the restart button.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinLoseDialog : MonoBehaviour
{
    public Color WinTextColor;
    public Color WinBGColor;
    public Color LoseTextColor;
    public Color LoseBGColor;

    public Text TitleLabel;
    public Image BG;
    public Button Button;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowWin()
    {
        gameObject.SetActive(true);

        TitleLabel.text = "YOU WIN! :D";
        TitleLabel.color = WinTextColor;
        BG.color = WinBGColor;
        // The win view hides the restart button, so OnRestartButtonClicked can only be reached
        // from a loss.
        Button.gameObject.SetActive(false);
    }

    public void ShowLoss()
    {
        gameObject.SetActive(true);

        TitleLabel.text = "YOU LOSE!";
        TitleLabel.color = LoseTextColor;
        BG.color = LoseBGColor;
        Button.gameObject.SetActive(true);
    }

    public void OnRestartButtonClicked()
    {
        Hide();
        Singleton<GameFlowManager>.Instance.ResetGameAndSpawnHuman();
    }
}
