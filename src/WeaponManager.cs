/*
 * Singleton holding the default and hammer upper-body animator controllers.
 */
using UnityEngine;

public class WeaponManager : Singleton<WeaponManager>
{
    public RuntimeAnimatorController DefaultUpperBodyAnimator;
    public RuntimeAnimatorController HammerUpperBodyAnimator;
}
