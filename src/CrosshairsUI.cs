/*
 * Shows the crosshair Image only while the tracked player has a bow equipped. It rechecks when the
 * object starts and on each PlayerWeaponChanged event, and OnDestroy removes the listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairsUI : MonoBehaviour {
    private void Start() {
        Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerWeaponChanged", refreshVisibility);
        refreshVisibility();
    }

    private void OnDestroy() {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("PlayerWeaponChanged", refreshVisibility);
    }

    private void refreshVisibility() {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if (player != null) {
            // Any other weapon type also hides the crosshair; the else branch hides it when no
            // player is tracked.
            GetComponent<Image>().enabled = player.GetEquippedWeaponType() == WeaponType.Bow;
        } else {
            GetComponent<Image>().enabled = false;
        }
    }
}
