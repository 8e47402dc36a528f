/*
 * Instantiates the sphere prefab under this object, keeping its world pose on reparenting, then
 * places it at the requested world position.
 */
using UnityEngine;

public class DebugSphereManager : Singleton<DebugSphereManager>
{
  public Transform DebugSpherePrefab;

  public void SpawnDebugSphere(Vector3 worldPosition)
  {
    Transform debugSphereTransform = GameObject.Instantiate(DebugSpherePrefab);
    debugSphereTransform.SetParent(transform, true);
    debugSphereTransform.position = worldPosition;
  }
}
