/*
 * Scrolls a row of pooled buildings along z between two marker transforms, keeping the list
 * ordered from lowest to highest z. Each frame it moves every building, adds one at an end where a
 * gap opens inside the markers, and returns buildings that have passed the far marker to their
 * pools. StopScrolling ramps the speed down to zero and then freezes the row, StartScrolling
 * resumes full speed, and a one-shot override swaps the next spawn for a hideout prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpeedingBuildingContainer : MonoBehaviour 
{
  public float BuildingTravelSpeed; // per-second
  public float PaddingBetweenBuildings;
  public Transform BuildingMinZ;
  public Transform BuildingMaxZ;
  public float StopScrollingDuration;

  private PooledPrefab[] _buildingPrefabPools;
  private List<SpeedingBuilding> _speedingBuildings;
  private List<SpeedingBuilding> _buildingsToRemove;
  private Transform _hideoutOverridePrefab;
  /// <summary>
  /// A negative value means full speed; a positive one is the time at which speed reaches zero,
  /// after which Update does nothing.
  /// </summary>
  private float _timeToStopScrolling;

  public void Initialize(PooledPrefab[] speedingBuildingPools)
  {
    _buildingPrefabPools = speedingBuildingPools;
    _buildingsToRemove = new List<SpeedingBuilding>();
    _speedingBuildings = new List<SpeedingBuilding>();

    // hide our in-editor representations of where the min and max are
    BuildingMinZ.gameObject.SetActive(false);
    BuildingMaxZ.gameObject.SetActive(false);

    // This time is already reached, so the row stays frozen until StartScrolling; if Time.time is
    // 0 here, the value is 0 and scrolling runs at full speed.
    _timeToStopScrolling = Time.time;

    generateInitialBuildings();
  }

  private void generateInitialBuildings()
  {
    float zPositionInPipe = BuildingMinZ.position.z;
    // Lays buildings end to end from the min marker: with markers at 0 and 50, 20-unit buildings
    // and padding 5, they cover 0–20 and 25–45, then the cursor reaches 50 and the loop stops.
    while (zPositionInPipe < BuildingMaxZ.position.z)
    {
      Transform buildingTransform = spawnBuilding();
      SpeedingBuilding building = buildingTransform.GetComponent<SpeedingBuilding>();
      float zOffset = zPositionInPipe - building.MinZTransform.position.z;
      buildingTransform.position = new Vector3(buildingTransform.position.x, 
                                               buildingTransform.position.y,
                                               buildingTransform.position.z + zOffset);

     zPositionInPipe = building.MaxZTransform.position.z + PaddingBetweenBuildings;
      _speedingBuildings.Add(building);
    }
  }
	
  // Update is called once per frame
  void Update () 
  {
    if (_timeToStopScrolling > 0.0f && Time.time > _timeToStopScrolling)
    {
      return;
    }

    float speedMultiplier = 1.0f;
    if (_timeToStopScrolling > 0.0f)
    {
      // A linear ramp from 1 to 0: with a duration of 2, half a second after StopScrolling the
      // multiplier is 1.5 / 2 = 0.75.
      speedMultiplier = (_timeToStopScrolling - Time.time) / StopScrollingDuration;
    }
    Vector3 positionDelta = new Vector3(0.0f, 0.0f, BuildingTravelSpeed * Time.deltaTime * speedMultiplier);

    float minZ = BuildingMinZ.position.z;
    float maxZ = BuildingMaxZ.position.z;

    SpeedingBuilding newStartBuilding = null;
    SpeedingBuilding newEndBuilding = null;

    for (int i = 0; i < _speedingBuildings.Count; ++i)
    {
      _speedingBuildings[i].transform.position += positionDelta;

      // A building is queued for removal only once it has fully passed the marker on the side it
      // travels toward; queuing keeps the list unchanged during the loop.
      if (_speedingBuildings[i].MaxZTransform.position.z < minZ && BuildingTravelSpeed < 0.0f)
      {
        _buildingsToRemove.Add(_speedingBuildings[i]);
      }
      else if (_speedingBuildings[i].MinZTransform.position.z > maxZ && BuildingTravelSpeed > 0.0f)
      {
        _buildingsToRemove.Add(_speedingBuildings[i]);
      }

      // see if we need a new building at start..
      if (i == 0)
      {
        // The head building, the lowest in z, checks for a gap above the min marker; with a single
        // building only this branch runs that frame.
        float minZPosition = _speedingBuildings[i].MinZTransform.position.z;
        if (minZPosition > minZ)
        {
          Transform newBuildingTransform = spawnBuilding();
          SpeedingBuilding newBuilding = newBuildingTransform.GetComponent<SpeedingBuilding>();
          // Places the new building's max edge one padding below the head's min edge: head min 10,
          // padding 2, new max at 5 gives an offset of 3, moving it to 8.
          float zOffset = (minZPosition - PaddingBetweenBuildings) - newBuilding.MaxZTransform.position.z;
          newBuildingTransform.position = new Vector3(newBuildingTransform.position.x,
                                                     newBuildingTransform.position.y,
                                                     newBuildingTransform.position.z + zOffset);
          newStartBuilding = newBuilding;
        }
      }
      // ... and end
      else if (i == _speedingBuildings.Count - 1)
      {
        float maxZPosition = _speedingBuildings[i].MaxZTransform.position.z;
        if (maxZPosition < maxZ)
        {
          Transform newBuildingTransform = spawnBuilding();
          SpeedingBuilding newBuilding = newBuildingTransform.GetComponent<SpeedingBuilding>();
          float zOffset = (maxZPosition + PaddingBetweenBuildings) - newBuilding.MinZTransform.position.z;
          newBuildingTransform.position = new Vector3(newBuildingTransform.position.x,
                                                      newBuildingTransform.position.y,
                                                      newBuildingTransform.position.z + zOffset);
          newEndBuilding = newBuilding;
        }
      }
    }

    // New buildings are added after the loop so the indices stay valid; they skip this frame's
    // movement, and inserting at 0 or appending keeps the z order.
    if (newStartBuilding != null)
    {
      _speedingBuildings.Insert(0, newStartBuilding);
    }
    if (newEndBuilding != null)
    {
      _speedingBuildings.Add(newEndBuilding);
    }

    if (_buildingsToRemove.Count > 0)
    {
      for (int i = 0; i < _buildingsToRemove.Count; ++i)
      {
        _speedingBuildings.Remove(_buildingsToRemove[i]);

        PooledPrefabReference pooledPrefabReference = _buildingsToRemove[i].GetComponent<PooledPrefabReference>();
        // A building without a PooledPrefabReference is only dropped from the list and stays in
        // the scene.
        if (pooledPrefabReference != null)
        {
          pooledPrefabReference.OwnerPool.DestroyObject(_buildingsToRemove[i].gameObject, skipExpandIfPoolIsEmpty: true);
        }
      }
      _buildingsToRemove.Clear();
    }
  }

  private Transform spawnBuilding()
  {
    Transform buildingTransform;
    // The override is used up by the next spawn and built with Instantiate rather than taken from
    // a pool.
    if (_hideoutOverridePrefab != null)
    {
      buildingTransform = GameObject.Instantiate(_hideoutOverridePrefab);
      _hideoutOverridePrefab = null;
    }
    else
    {
      buildingTransform = _buildingPrefabPools[UnityEngine.Random.Range(0, _buildingPrefabPools.Length)]
      .InstantiateNewObject(false);
    }

    // Keeping local values applies the prefab's own offset within this container; the callers then
    // shift only z.
    buildingTransform.SetParent(transform, false);

    return buildingTransform;
  }

  public void OverrideNextSpawnWithHideoutBuilding(Transform hideoutBuildingPrefab)
  {
    _hideoutOverridePrefab = hideoutBuildingPrefab;
  }

	public void StartScrolling()
	{
		_timeToStopScrolling = -1.0f;
	}

	public void StopScrolling()
	{
		_timeToStopScrolling = Time.time + StopScrollingDuration;
	}
}
