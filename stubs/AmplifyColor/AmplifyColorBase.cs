// Stand-in for the Amplify Color grading effect (global namespace, as the game uses it).
// Does: holds the look-up texture the game sets.
// Does not: grade or render anything.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
	public Texture LutTexture;
}
