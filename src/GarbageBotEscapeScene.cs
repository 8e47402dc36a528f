/*
 * Runs the garbage bot escape: it supplies travel targets in order, scrolls building containers,
 * and reacts to the hideout building and the player pickup. Initialize must be called to hide the
 * travel point markers, hand the pools to each container and subscribe to events. OnDestroy
 * removes the same listeners. Other code drives it through the OnGarbageRobot calls, in this
 * order: among buildings, at the hideout entrance, then dropped player.
 */
using UnityEngine;

public class GarbageBotEscapeScene : MonoBehaviour {

    public Transform[] GarbageBotTravelPoints;
    public GameObject TravelPointsRoot;
    public PooledPrefab[] SpeedingBuildingPools;
    public SpeedingBuildingContainer[] SpeedingBuildingContainers;
    public Transform HideoutBuildingPrefab;
    public GameObject FloorRoot;
    public float WaitBeforeHidingFloor;
    public ITweenHash LightDropHash;

    private int _currentTravelPointIndex;
    private HideoutBuilding _hideoutBuilding;

    public void Initialize () {
        // Only the marker root is hidden; the travel point transforms stay usable as targets.
        TravelPointsRoot.SetActive(false);
        for (int i = 0; i < SpeedingBuildingContainers.Length; i++) {
            SpeedingBuildingContainers[i].Initialize(SpeedingBuildingPools);
        }
        Singleton<GlobalEventManager>.Instance.AddEventListener<HideoutBuilding>("HideoutBuildingSpawned", onHideoutBuildingSpawned);
        Singleton<GlobalEventManager>.Instance.AddEventListener("EscapeBotPickedUpPlayer", onPlayerPickedUp);
    }

    void OnDestroy () {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<HideoutBuilding>("HideoutBuildingSpawned", onHideoutBuildingSpawned);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("EscapeBotPickedUpPlayer", onPlayerPickedUp);
    }

    public Transform GetCurrentTravelTarget () {
        if (_currentTravelPointIndex < GarbageBotTravelPoints.Length) {
            return GarbageBotTravelPoints[_currentTravelPointIndex];
        }

        // should never happen
        return null;
    }

    /// <summary>
    /// The caller advances the index after reaching each point; GetCurrentTravelTarget then returns
    /// the next point.
    /// </summary>
    public void AdvanceToNextTravelTarget () {
        _currentTravelPointIndex ++;
    }

    void onPlayerPickedUp () {
        Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.Chapter2GarbageChaseMusic);
    }

    public void OnGarbageRobotArrivedAmongSpeedingBuildings () {
        // Only the first container gets the hideout override, so a single hideout building spawns.
        SpeedingBuildingContainers[0].OverrideNextSpawnWithHideoutBuilding(HideoutBuildingPrefab);
        for (int i = 0; i < SpeedingBuildingContainers.Length; i++) {
            SpeedingBuildingContainers[i].StartScrolling();
        }
    }

    public void OnGarbageRobotArrivedAtHideoutEntrance () {
        Invoke("hideFloor", WaitBeforeHidingFloor);
        // Lights fade to zero at once, while the floor is hidden after WaitBeforeHidingFloor
        // seconds.
        Singleton<ArenaLightManager>.Instance.TweenArenaLightIntensityTo(0, LightDropHash);
    }

    public void OnGarbageRobotDroppedPlayer () {
        // Expects the HideoutBuildingSpawned event to have stored _hideoutBuilding before the
        // player is dropped.
        _hideoutBuilding.OnPlayerDroppedByGarbageBot();
    }

    void hideFloor () {
        FloorRoot.SetActive(false);
    }

    /// <summary>
    /// Stops every container as soon as the hideout exists, so it is the last building spawned.
    /// </summary>
    void onHideoutBuildingSpawned (HideoutBuilding hideoutBuilding) {
        _hideoutBuilding = hideoutBuilding;
        for (int i = 0; i < SpeedingBuildingContainers.Length; i++) {
            SpeedingBuildingContainers[i].StopScrolling();
        }

    }
}
