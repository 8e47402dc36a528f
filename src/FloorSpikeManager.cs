/*
 * Takes a spike from the pool, places it at the given world position and starts its stab.
 */
using UnityEngine;

public class FloorSpikeManager : Singleton<FloorSpikeManager> 
{
    public PooledPrefab FloorSpikePool;

    public void CreateFloorSpikeAt(Vector3 position)
    {
        Transform floorSpike = FloorSpikePool.InstantiateNewObject(false);
        floorSpike.position = position;
        floorSpike.GetComponent<FloorSpike>().StabUp();
    }
}
