/*
 * Reads keyboard and mouse input every frame and forwards it to the Character's setters. It also
 * switches weapons through FirstPersonMover when that component exists. Input is ignored until
 * _timeToActivate, which is set 0.5 s after Start and 0.25 s after each "CursorDisabled" event.
 * Input is also ignored while InputManager reports the cursor as enabled.
 */
using UnityEngine;

public class PlayerInputController : MonoBehaviour {

	private Character _character;
	private FirstPersonMover _firstPersonMover;

    private float _timeToActivate;

	// Use this for initialization
	void Start () {
		_character = GetComponent<Character>();
		_firstPersonMover = GetComponent<FirstPersonMover>();
		if (_firstPersonMover != null) {
			// The sword is equipped at start, matching the Alpha1 binding in Update.
			_firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
		}

        _timeToActivate = Time.time + 0.5f;

		Singleton<GlobalEventManager>.Instance.AddEventListener("CursorDisabled", onCursorDisabled);
	}

	void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("CursorDisabled", onCursorDisabled);
	}

	void onCursorDisabled() {
		// Restarting the delay drops input for 0.25 s after the cursor is hidden, so a mouse press
		// made at that moment is not forwarded.
		_timeToActivate = Time.time + 0.25f;
	}
	
	// Update is called once per frame
	void Update () {

        if (Time.time < _timeToActivate) { return;  }

		// Returning early skips every setter, so the Character keeps the last values it was given.
		// For example, a key that was held stays reported as held.
		if (Singleton<InputManager>.Instance.IsCursorEnabled()) { return; }

		float mouseSensitivity = Singleton<SettingsManager>.Instance.GetMouseSensitivity();
		// Inversion applies only to vertical look. Example: sensitivity 2, Mouse Y 0.5 and
		// inverted gives -1 passed to SetVerticalCursorMovement.
		int mouseInvertMultiplier = Singleton<SettingsManager>.Instance.GetInvertMouse() ? -1 : 1;
		_character.SetUpKeyDown(Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow));
		_character.SetDownKeyDown(Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow));
		_character.SetRightKeyDown(Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow));
		_character.SetLeftKeyDown(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow));

        // Jump uses GetKeyDown, which is true only on the frame the key is pressed, while the
        // movement keys report held state.
        _character.SetJumpKeyDown(Input.GetKeyDown(KeyCode.Space));
        _character.SetVerticalCursorMovement(Input.GetAxis("Mouse Y") * mouseSensitivity * mouseInvertMultiplier);
		_character.SetHorizontalCursorMovement(Input.GetAxis("Mouse X") * mouseSensitivity);
		_character.SetAttackKeyDown(Input.GetMouseButtonDown(0));
		_character.SetAttackKeyUp(Input.GetMouseButtonUp(0));
		_character.SetAttackKeyHeld(Input.GetMouseButton(0));

		_character.SetSecondAttackKeyDown(Input.GetMouseButtonDown(1));
		_character.SetSecondAttackKeyUp(Input.GetMouseButtonUp(1));
		_character.SetSecondAttackKeyHeld(Input.GetMouseButton(1));

		bool jetpackHeld = Input.GetKey(KeyCode.LeftShift);
		// The held state of Left Shift is passed to a setter named KeyDown, so it stays true for
		// every frame the key is held.
		_character.SetJetPackKeyDown(jetpackHeld);

        _character.SetScrollWheelDelta(Input.GetAxis ("Mouse ScrollWheel"));

		// The checks run in order, so if several number keys are pressed in the same frame, the
		// later one wins (Hammer over Bow over Sword).
		if (_firstPersonMover != null) {
			if (Input.GetKeyDown(KeyCode.Alpha1)) {
				_firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
			}
			if (Input.GetKeyDown(KeyCode.Alpha2)) {
				_firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
			}
			if (Input.GetKeyDown(KeyCode.Alpha3)) {
				_firstPersonMover.SetEquippedWeaponType(WeaponType.Hammer);
			}
		}
	}
}
