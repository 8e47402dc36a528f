using UnityEngine;

public class ConstructionProps : MonoBehaviour {

    public RuntimeAnimatorController UpperConstructionController;
    public RuntimeAnimatorController LowerConstructionController;

    private RuntimeAnimatorController _originalUpperController;
    private RuntimeAnimatorController _originalLegsController;
    private CharacterModel _characterModel;

    /// <summary>
    /// Stores the current controllers so the two Restore methods can put them back; must be called
    /// before either Restore.
    /// </summary>
    public void OverrideAnimationControllers (FirstPersonMover firstPersonMover) {
        _characterModel = firstPersonMover.GetCharacterModel();
        _originalUpperController = _characterModel.UpperAnimator.runtimeAnimatorController;
        _originalLegsController = _characterModel.LegsAnimator.runtimeAnimatorController;
        _characterModel.UpperAnimator.runtimeAnimatorController = UpperConstructionController;
        _characterModel.LegsAnimator.runtimeAnimatorController = LowerConstructionController;

        // bugfix - we disable the setter so the clone doesn't try to change
        // the upper animator controller on weapon swaps
        _characterModel.SetUpperAnimatorSettingDisabled(true);
    }

    public void RestoreLegsAnimator () {
        _characterModel.LegsAnimator.runtimeAnimatorController = _originalLegsController;
    }

    public void RestoreUpperAnimator () {
        // bugfix - we bring back the original upper controller for the current weapon type
        // because we want the cloned character to be back to the default position
        _characterModel.UpperAnimator.runtimeAnimatorController = _originalUpperController;
        _characterModel.SetUpperAnimatorSettingDisabled(false);
    }
}
