/*
 * Reveals a winning user's name and amount, scaling from three times the target scale down to it,
 * and plays the settled sound, passing three quarters of the scale tween's total time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchBetWinUsername : MonoBehaviour
{
	public void Show(string userName, float targetScale, int winAmount)
	{
		UsernameText.text = userName;
		BetWinText.text = winAmount.ToString();
		this.transform.localScale = Vector3.one * 3f * targetScale;
		base.GetComponent<ITweenMover>().ScaleTo(targetScale * Vector3.one, ScaleUpHash, null);
		Singleton<AudioManager>.Instance.PlayClipGlobal(
			Singleton<AudioLibrary>.Instance.TwitchBetSettledUsernameSound,
			ScaleUpHash.GetTotalTime() * 0.75f);
	}

	public Text UsernameText;
	public Text BetWinText;
	public ITweenHash ScaleUpHash;
}
