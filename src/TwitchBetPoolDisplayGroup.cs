/*
 * Stacks child bet displays vertically: each sits below the previous one's position by the spacing
 * plus that display's children height, and shifts right by XOffsetPerExtraDigit per bet digit
 * above the max. Start assigns the group to each child; a child's first layout places it directly,
 * later ones tween.
 */
using UnityEngine;

public class TwitchBetPoolDisplayGroup : MonoBehaviour
{
	public void Start()
	{
		for (int i = 0; i < this.Children.Length; i++)
		{
			this.Children[i].SetGroupOwner(this);
		}
	}

	public void RefreshLayout()
	{
		for (int i = 0; i < this.Children.Length; i++)
		{
			Vector2 position = Vector2.zero;
			if (i > 0)
			{
				TwitchBetPoolDisplay previousDisplay = this.Children[i - 1];
				position = previousDisplay.GetComponent<RectTransform>().anchoredPosition;
				position.y -= this.SpacingBetweenGroups + previousDisplay.GetHeightOfChildren();
			}
			position.x = this.XOffsetPerExtraDigit * this.Children[i].GetNumBetDigitsAboveMax();
			if (this.Children[i].HasHadInitialPositionSet())
			{
				this.Children[i].GetComponent<ITweenMover>().MoveTo(position, this.MoveHash, null);
			}
			else
			{
				this.Children[i].SetInitialPosition(position);
			}
		}
	}

	public float SpacingBetweenGroups;
	public TwitchBetPoolDisplay[] Children;
	public ITweenHash MoveHash;
	public float XOffsetPerExtraDigit;
}
