/*
 * Places a saw blade where the spawner sits, under the spawner's parent, sets its travel toward a
 * target, then removes the spawner.
 */
using UnityEngine;

public class SawBladeSpawner : MonoBehaviour
{
    public float MoveTime;
    public float OffsetFraction;
    public Transform MoveToTransform;
    public SawBlade SawBladePrefab;
    public bool StopAtEndOfLevel = true;

    void Start()
    {
        SawBlade bladeObj = Instantiate(SawBladePrefab);
        bladeObj.transform.SetParent(transform.parent, false);
        // The position must be set before SetMoveValues, which reads it as the start.
        bladeObj.transform.position = transform.position;
        bladeObj.transform.eulerAngles = transform.eulerAngles;

        bladeObj.SetMoveValues(MoveToTransform.position, MoveTime, OffsetFraction);
        bladeObj.SetDisableStopAtEndOfLevel(!StopAtEndOfLevel);

        GameObject.Destroy(gameObject);
    }
}
