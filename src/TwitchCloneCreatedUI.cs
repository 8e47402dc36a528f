/*
 * Shows a clone-created banner with the username and current/max clone count, replaying its intro
 * animation; Hide deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchCloneCreatedUI : MonoBehaviour {

	public Text UsernameLabel;
	public Text CloneCreatedLabel;

	public void Show(string username, int numClones, int maxClones) {
		gameObject.SetActive(true);
		UsernameLabel.text = "by " + username;
		CloneCreatedLabel.text = "CLONE CREATED! (" + numClones + "/" + maxClones + ")";

		// Layer 0 at normalized time 0 restarts "Intro" from its beginning on every call.
		GetComponent<Animator>().Play("Intro", 0, 0f);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

}
