using UnityEngine;

// dropdowns are all messed up when pausing, they apparently have special behavior for clicking
// this is an issue we just need to recreate the dropdown after pausing to fix it
public class DropDownPausedFixer : MonoBehaviour {
    private CanvasGroup _dropdownListGroup;

    /// <summary>
    /// Polls each frame because the dropdown creates and fades its list object on its own, with no
    /// event to hook.
    /// </summary>
    private void Update() {

        if (_dropdownListGroup == null) { // otherwise we need to find it
            Transform dropdownListTransform = transform.Find("Dropdown List");
            if (dropdownListTransform != null) {
                _dropdownListGroup = dropdownListTransform.GetComponent<CanvasGroup>();
            }
        } else if (_dropdownListGroup.alpha == 0) { // we found it and it just disappeared lets go
            // An alpha of zero means the list has closed, and destroying it makes the dropdown
            // build a fresh one next time it opens.
            Destroy(_dropdownListGroup.gameObject);
            _dropdownListGroup = null;
        }
    }
}
