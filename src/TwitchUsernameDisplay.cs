/*
 * Renders one chat user's colored name and keeps it attached to a single vote display at a time,
 * moving it when the user votes again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchUsernameDisplay : MonoBehaviour {

    private TwitchEnemyVoteDisplay _voteDisplay;

    public void Populate(string userName, string userNameColor) {
        Text textComponent = GetComponent<Text>();
        // The color string is inserted unchanged into a rich-text color tag.
        textComponent.text = "<color=" + userNameColor + ">" + userName + "</color>";
    }

    public void AssignToDisplay(TwitchEnemyVoteDisplay display) {
        if (_voteDisplay != null) {
            // Detaching first keeps a name from being listed under two displays.
            _voteDisplay.UnassignUsername(this);
        }

        _voteDisplay = display;
        _voteDisplay.AddUsername(this);
    }
}
