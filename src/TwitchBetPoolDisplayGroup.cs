using UnityEngine;

public class TwitchBetPoolDisplayGroup : MonoBehaviour
{
	public void Start()
	{
		for (int i = 0; i < this.Children.Length; i++)
		{
			// Children must know the group before they ask it to lay them out.
			this.Children[i].SetGroupOwner(this);
		}
	}

	public void RefreshLayout()
	{
		for (int i = 0; i < this.Children.Length; i++)
		{
			Vector2 vector = Vector2.zero;
			if (i > 0)
			{
				TwitchBetPoolDisplay twitchBetPoolDisplay = this.Children[i - 1];
				vector = twitchBetPoolDisplay.GetComponent<RectTransform>().anchoredPosition;
				// Each display sits below the previous one's position, lowered by its content
				// height plus spacing.
				vector.y -= this.SpacingBetweenGroups + twitchBetPoolDisplay.GetHeightOfChildren();
			}
			// Shifts right per digit over the limit, e.g. 2 extra digits and offset 10 give x 20.
			vector.x = this.XOffsetPerExtraDigit * (float)this.Children[i].GetNumBetDigitsAboveMax();
			if (this.Children[i].HasHadInitialPositionSet())
			{
				this.Children[i].GetComponent<ITweenMover>().MoveTo(vector, this.MoveHash, null);
			}
			else
			{
				// First placement is set directly instead of animating from an unset spot.
				this.Children[i].SetInitialPosition(vector);
			}
		}
	}

	public float SpacingBetweenGroups;
	public TwitchBetPoolDisplay[] Children;
	public ITweenHash MoveHash;
	public float XOffsetPerExtraDigit;
}
