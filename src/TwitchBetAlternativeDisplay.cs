/*
 * Shows one bet option's name and amount. Initialize resets it and tweens it from four times size
 * down to normal; the first MoveTo snaps into place, later calls tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchBetAlternativeDisplay : MonoBehaviour
{
	public void Initialize(string betName)
	{
		BetNameLabel.text = betName;
		_hasSetStartPosition = false;
		_previousBetAmount = -1;
		base.transform.localScale = 4f * Vector3.one;
		base.GetComponent<ITweenMover>().ScaleTo(Vector3.one, NewBetScaleHash, null);
	}

	public void SetBetAmount(int amount)
	{
		BetAmountLabel.text = amount.ToString();
		// -1 means nothing shown yet, so the coins animation plays only when a later amount
		// differs.
		if (_previousBetAmount != -1 && _previousBetAmount != amount)
		{
			base.GetComponent<Animator>().Play("CoinsAdded", 0, 0f);
		}
		_previousBetAmount = amount;
	}

	public void MoveTo(Vector2 targetPosition)
	{
		if (_hasSetStartPosition)
		{
			base.GetComponent<ITweenMover>().AnchoredPositionTo(targetPosition, MoveHash);
		}
		else
		{
			_hasSetStartPosition = true;
			base.GetComponent<RectTransform>().anchoredPosition = targetPosition;
		}
	}

	public Text BetNameLabel;
	public Text BetAmountLabel;
	public ITweenHash MoveHash;
	public ITweenHash NewBetScaleHash;
	private bool _hasSetStartPosition;
	private int _previousBetAmount = -1;
}
