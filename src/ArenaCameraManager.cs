/*
 * Drives the arena camera between fixed ArenaCameraTarget views, either snapping to them directly
 * or handing position, rotation and field of view to ArenaCameraMover with a hash. While preview
 * mode is on, Update builds a list of enemy transforms once, then at random intervals pans to each
 * enemy in turn and then to the wide shot, in a repeating cycle. When the camera reaches an enemy,
 * that enemy is made to jump, kick and attack through timed scheduled delegates. Preview state is
 * reset by SetArenaPreviewModeActive and on game restart.
 */
using UnityEngine;

public class ArenaCameraManager : Singleton<ArenaCameraManager>
{
	public MinMaxRange TimeBetweenEnemyFocuses;

	public Vector3 EnemyFocusOffset;

	public Vector3 EnemyFocusRotation;

	public float EnemyFocusFieldOfView;

	public Transform ArenaCameraTransform;

	public Camera ArenaCamera;

	public ITweenMover ArenaCameraMover;

	public ArenaCameraTarget CommentatorTarget;

	public ArenaCameraTarget CommentatronTarget;

	public ArenaCameraTarget AnalysisBotTarget;

	public ArenaCameraTarget WideArenaTarget;

	public ArenaCameraTarget TitleScreenTarget;

	public ArenaCameraTarget CommentatorZoomOutTarget;

	public ArenaCameraTarget EnemyApproachGroundTarget;

	public ArenaCameraTarget EmperorSpeechTarget;

	public ArenaCameraTarget EmperorSpeechTargetZoomedOut;

	public ITweenHash EmperorZoomOutHash;

	public Camera TitleScreenCamera;

	public GameObject ComingUpUI;

	public ITweenHash PanHash;

	public ITweenHash EnemyFocusPanHash;

	private bool _isInArenaPreviewMode;

	/// <summary>
	/// Null means Update must rebuild the enemy list on its next preview-mode frame;
	/// SetArenaPreviewModeActive sets it back to null.
	/// </summary>
	private System.Collections.Generic.List<Transform> _arenaFocusTargets;

	private float _timeToFocusOnNextTarget;

	/// <summary>
	/// Ranges from 0 to the target count, where a value equal to the count stands for the wide
	/// arena shot rather than an enemy.
	/// </summary>
	private int _focusIndex;

	/// <summary>
	/// Kept so that onCameraArrivedAtTarget knows which character to animate once the move
	/// finishes.
	/// </summary>
	private Character _lastCharacterFocusedOn;

	private void Start()
	{
		// Each listener added here is removed in OnDestroy with the same delegate, so the two
		// lists must stay matched.
		Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftArrived", onArenaLiftArrived);
		Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", onGameRestarted);
	}

	private void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftArrived", onArenaLiftArrived);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", onGameRestarted);
	}

	private void OnPostStart()
	{
		if (Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.UpgradeRoom)
		{
		}
	}

	private void onArenaLiftArrived()
	{
	}

	private void onGameRestarted()
	{
		SetArenaPreviewModeActive(active: false);
	}

	/// <summary>
	/// Clearing the target list and index makes the next preview cycle start from the first enemy
	/// with a freshly gathered enemy list, whether preview is being turned on or off.
	/// </summary>
	public void SetArenaPreviewModeActive(bool active)
	{
		_arenaFocusTargets = null;
		_isInArenaPreviewMode = active;
		ComingUpUI.gameObject.SetActive(active);
		_focusIndex = 0;
	}

	public void ShowTitleScreenCamera()
	{
		SnapToView(TitleScreenTarget);
		TitleScreenCamera.gameObject.SetActive(true);
	}

	public void HideTitleScreenCamera()
	{
		SnapToView(CommentatorTarget);
		TitleScreenCamera.gameObject.SetActive(false);
	}

	public void TurnOffArenaCamera()
	{
		ArenaCamera.enabled = false;
	}

	public void TurnOnArenaCamera()
	{
		ArenaCamera.enabled = true;
	}

	/// <summary>
	/// Applies the target's position, rotation and field of view at once, with no transition.
	/// </summary>
	public void SnapToView(ArenaCameraTarget cameraTarget)
	{
		ArenaCameraTransform.position = cameraTarget.transform.position;
		ArenaCameraTransform.eulerAngles = cameraTarget.transform.eulerAngles;
		ArenaCamera.fieldOfView = cameraTarget.TargetFieldOfView;
	}

	public void PanToView(ArenaCameraTarget cameraTarget)
	{
		PanToView(cameraTarget, PanHash);
	}

	/// <summary>
	/// All three channels share one hash, so they run with the same settings; no completion
	/// callback is passed.
	/// </summary>
	public void PanToView(ArenaCameraTarget cameraTarget, ITweenHash panHash)
	{
		ArenaCameraMover.MoveTo(cameraTarget.transform.position, panHash, null);
		ArenaCameraMover.RotateTo(cameraTarget.transform.eulerAngles, panHash, null);
		ArenaCameraMover.FieldOfViewTo(cameraTarget.TargetFieldOfView, panHash);
	}

	private void Update()
	{
		if (!_isInArenaPreviewMode)
		{
			return;
		}
		// The first preview frame only gathers targets and starts the timer, so the first pan
		// comes one random interval after preview begins.
		if (_arenaFocusTargets == null)
		{
			_arenaFocusTargets = new System.Collections.Generic.List<Transform>();
			System.Collections.Generic.List<Character> enemyCharacters = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
			for (int i = 0; i < enemyCharacters.Count; i++)
			{
				_arenaFocusTargets.Add(enemyCharacters[i].transform);
			}
			_timeToFocusOnNextTarget = Time.time + TimeBetweenEnemyFocuses.GetRandomValue();
		}
		else
		{
			if (!(Time.time > _timeToFocusOnNextTarget))
			{
				return;
			}
			// Example with 3 enemies: indices 0, 1 and 2 pan to each enemy, and index 3 shows the
			// wide shot. With no enemies, every interval shows the wide shot.
			if (_focusIndex == _arenaFocusTargets.Count)
			{
				PanToView(WideArenaTarget);
			}
			else
			{
				_lastCharacterFocusedOn = _arenaFocusTargets[_focusIndex].GetComponent<Character>();
				// The camera sits at a fixed offset from the enemy with an absolute rotation, and
				// only the move carries the arrival callback, so that callback fires once per
				// focus.
				ArenaCameraMover.MoveTo(_arenaFocusTargets[_focusIndex].position + EnemyFocusOffset, EnemyFocusPanHash, onCameraArrivedAtTarget);
				ArenaCameraMover.RotateTo(EnemyFocusRotation, EnemyFocusPanHash, null);
				ArenaCameraMover.FieldOfViewTo(EnemyFocusFieldOfView, EnemyFocusPanHash);
			}
			_focusIndex++;
			// Going past the count rather than reaching it resets the index, which keeps the
			// wide-shot slot in the cycle; for 3 enemies the index goes 3 to 4 and is reset to 0.
			if (_focusIndex > _arenaFocusTargets.Count)
			{
				_focusIndex = 0;
			}
			_timeToFocusOnNextTarget = Time.time + TimeBetweenEnemyFocuses.GetRandomValue();
		}
	}

	/// <summary>
	/// A null check covers an enemy that was destroyed while the camera was moving; only
	/// FirstPersonMover characters get the display routine.
	/// </summary>
	private void onCameraArrivedAtTarget()
	{
		if (_lastCharacterFocusedOn == null)
		{
			return;
		}
		FirstPersonMover firstPersonMover = _lastCharacterFocusedOn as FirstPersonMover;
		if (firstPersonMover != null)
		{
			firstPersonMover.SetJumpKeyDown(value: true);
			// The delays are measured from arrival: the spin kick plays at 0.1 s, and the attack
			// key is pressed at 0.5 s and released at 0.6 s.
			Singleton<DelegateScheduler>.Instance.Schedule(delegate
			{
				firstPersonMover.GetCharacterModel().PlayLegs("SpinKickForward");
			}, 0.1f);
			Singleton<DelegateScheduler>.Instance.Schedule(delegate
			{
				firstPersonMover.SetAttackKeyDown(value: true);
			}, 0.5f);
			Singleton<DelegateScheduler>.Instance.Schedule(delegate
			{
				firstPersonMover.SetAttackKeyDown(value: false);
			}, 0.6f);
		}
	}

	/// <summary>
	/// Does nothing when CharacterTracker has no player; otherwise the travel time and callback are
	/// passed on to the player's ReparentCamera.
	/// </summary>
	public void ReparentPlayerCamera(float travelTime, System.Action completeCallback = null)
	{
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if (player != null)
		{
			player.ReparentCamera(ArenaCamera.transform, travelTime, completeCallback);
		}
	}
}
