/// <summary>
/// Plays a one-time commentary line when an environment blade fails to cut, and allows it again on
/// each new level. Listeners on GlobalEventManager are added in Start and removed in OnDestroy. If
/// someone is already speaking when the event fires, the flag stays false, so the next failed cut
/// can still trigger the line.
/// </summary>
public class DynamicCommentaryManager : Singleton<DynamicCommentaryManager>
{

	private bool _hasCommentedOnSpidertronBeingImmuneToSawBlades;

	void Start() {
		Singleton<GlobalEventManager>.Instance.AddEventListener("EnvironmentBladeFailedToCut", onEnvironmentFailedToCut);
		Singleton<GlobalEventManager>.Instance.AddEventListener("LevelSpawned", onLevelSpawned);
	}

	void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("EnvironmentBladeFailedToCut", onEnvironmentFailedToCut);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("LevelSpawned", onLevelSpawned);
	}

	private void onLevelSpawned() {
		_hasCommentedOnSpidertronBeingImmuneToSawBlades = false;
	}

	private void onEnvironmentFailedToCut() {
		if (!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking() && !_hasCommentedOnSpidertronBeingImmuneToSawBlades) {
			_hasCommentedOnSpidertronBeingImmuneToSawBlades = true;
			Singleton<SpeechAudioManager>.Instance.PlaySequence("SpidertronIsImmuneToSawblades", true, 0f);
		}
	}
}
