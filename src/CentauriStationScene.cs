/*
 * Drives the station prefab that CentauriStationCinematicManager creates. It launches pooled
 * jetpack bots at random intervals, first from a short range and later from a slower one. While
 * harvesting is active it shows the stored-human count. It can switch once to the harvest
 * animation, which stops spawning, and can play a delayed explosion.
 */
using UnityEngine;
using UnityEngine.UI;

public class CentauriStationScene : MonoBehaviour {

    public PooledPrefab CentauriJetpackerPrefab;
    public Transform[] JetpackSpawnPoints;
    public Transform[] JetpackDestinationPoints;
    public MinMaxRange TimeBetweenInitialJetpackSpawns;
    public MinMaxRange TimeBetweenJetpackSpawns;
    public float TimeToTransitionToSlowerSpawns;
    public GameObject HumansInStorageCanvas;
    public Text NumHumansStoredLabel;
    public Text NumHumansDescriptionLabel;
    public Text HarvestCompleteLabel;
    public float WaitBeforeExplodingStation;





    /// <summary>
    /// A negative value means spawning is off; Update returns early while it stays below zero.
    /// </summary>
    private float _nextJetpackSpawnTime;
    private float _timeToTransitionToSlowSpawning;
    /// <summary>
    /// Round-robin cursor into JetpackSpawnPoints; it wraps to 0 at the end.
    /// </summary>
    private int _spawnIndex;
    private bool _isShowingHarvestInProgress;

    void Awake () {
        _nextJetpackSpawnTime = -1;
        // Reads the manager's harvest flag at creation, so a station made while P4 is active shows
        // the counter at once.
        HumansInStorageCanvas.SetActive(Singleton<CentauriStationCinematicManager>.Instance.IsHarvestingActive());
        HarvestCompleteLabel.gameObject.SetActive(false);
    }

    public void BeginSpawningJetpackBots () {
        _nextJetpackSpawnTime = Time.time;
        // Compared against Time.time, so the set delay is counted from now.
        _timeToTransitionToSlowSpawning = Time.time + TimeToTransitionToSlowerSpawns;
        // Two bots launch at once, and Update schedules the next one straight away because
        // _nextJetpackSpawnTime equals the current time.
        spawnJetpackBot();
        spawnJetpackBot();
    }

    public void StopSpawningJetpackBots () {
        _nextJetpackSpawnTime = -1;
    }

    void Update () {
        if (Singleton<CentauriStationCinematicManager>.Instance.IsHarvestingActive()) {
            // The label refresh runs before the spawn check, so it keeps updating after spawning
            // stops.
            NumHumansStoredLabel.text = Singleton<GameDataManager>.Instance.GetNumHumansInStorage().ToString();
        }

        if (_nextJetpackSpawnTime < 0) { return; }

        if (Time.time > _nextJetpackSpawnTime) {
            spawnJetpackBot();

            // After the transition time passes, each new delay is drawn from
            // TimeBetweenJetpackSpawns instead of the initial range.
            if (Time.time > _timeToTransitionToSlowSpawning) {
                _nextJetpackSpawnTime = Time.time + TimeBetweenJetpackSpawns.GetRandomValue();
            } else {
                _nextJetpackSpawnTime = Time.time + TimeBetweenInitialJetpackSpawns.GetRandomValue();
            }

        }
    }

    void spawnJetpackBot () {
        Transform bot = CentauriJetpackerPrefab.InstantiateNewObject(false);
        bot.position = JetpackSpawnPoints[_spawnIndex].position;
        // Random.Range with ints excludes the upper bound, so any destination point can be chosen,
        // independent of the spawn point.
        bot.GetComponent<CentauriJetpackMover>().LaunchFromShipAndMoveTo(JetpackDestinationPoints[Random.Range(0, JetpackDestinationPoints.Length)].position);
        _spawnIndex ++;
        if (_spawnIndex >= JetpackSpawnPoints.Length) { _spawnIndex = 0; }
    }

    /// <summary>
    /// Runs only once per scene instance; later calls return without restarting the animation.
    /// </summary>
    public void TransitionToHarvestInProgressIfNotAlreadyThere () {
        if (_isShowingHarvestInProgress) { return; }

        _isShowingHarvestInProgress = true;
        StopSpawningJetpackBots();
        GetComponent<Animator>().Play("HarvestInProgress", 0, 0);
    }

    public void ExplodeStation () {
        HarvestCompleteLabel.gameObject.SetActive(true);
        NumHumansStoredLabel.gameObject.SetActive(false);
        NumHumansDescriptionLabel.gameObject.SetActive(false);

        // The harvest-complete label stays visible for WaitBeforeExplodingStation seconds before
        // playExplosionAnim hides it.
        Invoke("playExplosionAnim", WaitBeforeExplodingStation);

    }

    void playExplosionAnim () {
        HarvestCompleteLabel.gameObject.SetActive(false);
        GetComponent<Animator>().Play("Explode", 0, 0);
    }
}
