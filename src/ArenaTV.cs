/*
 * Registers a screen with ArenaTVManager while it is enabled, so the manager can set the screen's
 * material.
 */
using UnityEngine;

public class ArenaTV : MonoBehaviour {
	public Renderer ScreenRenderer;
	public ArenaTVChannel Channel;

	/// <summary>
	/// _isRegistered keeps registration and removal from repeating, so OnDisable followed by
	/// OnDestroy removes the TV only once.
	/// </summary>
	private bool _isRegistered = false;
	private bool _hasStarted = false;

	void OnEnable() {
		// Start makes the first registration; this one follows a disable.
		if (_hasStarted) {
			tryRegisterWithManager();
		}
	}

	// Use this for initialization
	void Start () {
		_hasStarted = true;
		tryRegisterWithManager();
	}

	void OnDisable() {
		tryUnRegisterWithManager();
	}

	void OnDestroy () {
		tryUnRegisterWithManager();
	}

	void tryRegisterWithManager () {
		if (!_isRegistered) {
			_isRegistered = true;
			Singleton<ArenaTVManager>.Instance.AddManagedTV( this );
		}
	}

	void tryUnRegisterWithManager () {
		if (_isRegistered) {
			_isRegistered = false;
			Singleton<ArenaTVManager>.Instance.RemoveManagedTV( this );
		}
	}

	public void SetRenderMaterial( Material material ) {
		// Assigning sharedMaterial uses the material asset itself instead of creating a copy for
		// this renderer.
		ScreenRenderer.sharedMaterial = material;
	}
}
