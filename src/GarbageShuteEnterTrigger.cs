using UnityEngine;

public class GarbageShuteEnterTrigger : MonoBehaviour 
{
  /// <summary>
  /// Fires for a living player on every entry; nothing here stops ShowCityEscapeArea from being
  /// called again when the player re-enters.
  /// </summary>
  void OnTriggerEnter(Collider otherCollider)
  {
    if (otherCollider.attachedRigidbody != null)
    {
      FirstPersonMover player = otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>();
      if (player != null && player.IsPlayer && player.IsAlive())
      {
        Singleton<CutSceneManager>.Instance.ShowCityEscapeArea();
      }
    }
  }
}
