/*
 * Forwards animation events from the emperor section to the matching EmperorArrivalManager
 * methods.
 */
using UnityEngine;

public class EmperorSectionAnimationCallbacks : MonoBehaviour
{
    public void OnEmperorLanded()
    {
        Singleton<EmperorArrivalManager>.Instance.OnEmperorLanded();
    }

    public void OnEmperorStartedFalling()
    {
        Singleton<EmperorArrivalManager>.Instance.OnEmperorStartedFalling();
    }
}
