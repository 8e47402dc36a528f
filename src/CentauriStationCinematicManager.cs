/*
 * Runs the Alpha Centauri story beat: it creates or destroys the station scene from saved
 * progress, stages the emperor's arrival, and runs a timed human harvest. Initialize must be
 * called to subscribe to global events, and OnDestroy removes the same listeners. A level whose
 * progress trigger is P3 arms one-shot listeners for the lift's halfway point and its arrival.
 * Defeating that level, or dying there with no clones, moves progress to P4 and starts harvesting.
 * Update then adds humans to storage at the current stage's rate until ExplodeStation records P5.
 */
using System.Collections.Generic;
using UnityEngine;

public class CentauriStationCinematicManager : Singleton<CentauriStationCinematicManager>  {

    public CentauriStationScene ScenePrefab;
    public Transform ThroneTV;
    public Vector3 ThroneTVFallOffset;
    /// <summary>
    /// Holds iTween settings for the throne TV; only ThroneTV itself is toggled by this class.
    /// </summary>
    public ITweenHash ThroneTVMoveHash;
    /// <summary>
    /// Delay in seconds, passed to DelegateScheduler, between the first emperor speech starting and
    /// the station starting to launch jetpack bots.
    /// </summary>
    public float JetpackBotSpawnTime;
    /// <summary>
    /// Ordered harvest stages; _harvestIndex selects the active one and only ever moves forward.
    /// </summary>
    public HumanHarvestRate[] HarvestRates;
    public Material CentauriTVMaterial;

    private CentauriStationScene _centauriStationScene;
    private List<Character> _enemyCharacters;
    private int _harvestIndex;
    private bool _isHarvestingActive;
    /// <summary>
    /// Time.time up to which harvested humans have already been counted; Update moves it forward by
    /// whole humans only.
    /// </summary>
    private float _lastHarvestTime;

    /// <summary>
    /// Runs refreshAlphaCentauriVisibility once before subscribing, so the station state matches
    /// saved progress straight away instead of on the first event.
    /// </summary>
    public void Initialize () {
        refreshAlphaCentauriVisibility();
        Singleton<GlobalEventManager>.Instance.AddEventListener<MetagameProgress>("LevelSpawnedWithProgressTrigger", onLevelSpawnedWithProgressTrigger);
        Singleton<GlobalEventManager>.Instance.AddEventListener("LevelSpawned", refreshBigTVVisibility);
        Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", refreshAlphaCentauriVisibility);
        Singleton<GlobalEventManager>.Instance.AddEventListener("MetagameDataReset", refreshAlphaCentauriVisibility);
        Singleton<GlobalEventManager>.Instance.AddEventListener("LevelDefeated", onlevelDefeatedOrPlayerKilled);
        Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerKilledWithNoClones", onlevelDefeatedOrPlayerKilled);
    }

    void OnDestroy () {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<MetagameProgress>("LevelSpawnedWithProgressTrigger", onLevelSpawnedWithProgressTrigger);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("LevelSpawned", refreshBigTVVisibility);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("MetagameDataReset", refreshAlphaCentauriVisibility);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", refreshAlphaCentauriVisibility);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("LevelDefeated", onlevelDefeatedOrPlayerKilled);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("PlayerKilledWithNoClones", onlevelDefeatedOrPlayerKilled);
    }

    /// <summary>
    /// Shows the throne TV only in story mode and only while the current level is the one that
    /// triggers P3.
    /// </summary>
    void refreshBigTVVisibility () {
        ThroneTV.gameObject.SetActive(
            Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story &&
            Singleton<LevelManager>.Instance.GetCurrentLevelDescription().ProgressTrigger == MetagameProgress.P3_ReachedAlphaCentauri
            );
    }
    
    /// <summary>
    /// The station scene exists only in story mode with progress at or past P3 and not yet P5; in
    /// any other case an existing scene is destroyed. For example, after a restart with P5 reached,
    /// the scene is removed.
    /// </summary>
    void refreshAlphaCentauriVisibility () {
        if (Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P3_ReachedAlphaCentauri) &&
            !Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P5_DestroyedAlphaCentauri) &&
            Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story
            ) {
            createSceneIfNull();
        } else {

            if (_centauriStationScene != null) {
                GameObject.Destroy(_centauriStationScene.gameObject);
                _centauriStationScene = null;
            }
        }

        // Uses ProgressEquals, not HasReached, so harvesting resumes only while progress is
        // exactly P4; at P5 it stops.
        _isHarvestingActive = Singleton<GameFlowManager>.Instance.IsStoryMode() && Singleton<MetagameProgressManager>.Instance.ProgressEquals (MetagameProgress.P4_HarvestStarted);
        if (_isHarvestingActive) {
            startHarvestingHumans();
        }

        refreshBigTVVisibility();
    }

    /// <summary>
    /// Swaps the arena TV's main channel material only when a scene is newly created, so repeated
    /// calls leave the TV alone.
    /// </summary>
    void createSceneIfNull () {
        if (_centauriStationScene == null) {
            _centauriStationScene = GameObject.Instantiate(ScenePrefab);
            Singleton<ArenaTVManager>.Instance.SetMainChannelMaterial(CentauriTVMaterial);
        }
    }

    void onLevelSpawnedWithProgressTrigger (MetagameProgress progressTrigger) {
        if (progressTrigger == MetagameProgress.P3_ReachedAlphaCentauri) {
            // One-shot listener, so the speech plays only on the first lift arrival after this
            // level spawns.
            Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("ArenaLiftArrivedAtArena", startEmperorSpeech);
            // On a first visit P3 is not yet set, so this call does not create the scene; it is
            // created later by switchTVScreens.
            refreshAlphaCentauriVisibility();

            // Enemies are read from CharacterTracker 0.2 seconds after the level spawns, so only
            // those tracked by then are set waiting.
            Invoke("disableEnemies", 0.2f);

            Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("ArenaLiftPassedHalfwayPoint", switchTVScreens);
        }
    }

    /// <summary>
    /// Every enemy must carry an AIController; each one waits until a DramaticPillar releases it.
    /// </summary>
    void disableEnemies () {
        _enemyCharacters = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
        for (int i = 0; i < _enemyCharacters.Count; i++) {
            _enemyCharacters[i].GetComponent<AIController>().SetWaitingOnTrigger(true);
        }
    }

    void switchTVScreens () {
        createSceneIfNull();

        ThroneTV.gameObject.SetActive(true);
        Singleton<EmperorArrivalManager>.Instance.PlayGenericSpeechSequence();
    }

    /// <summary>
    /// isFirstPlay must be read before SetProgress, because once P3 is set HasReached always
    /// returns true.
    /// </summary>
    void startEmperorSpeech () {
        bool isFirstPlay = !Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P3_ReachedAlphaCentauri);
        Singleton<MetagameProgressManager>.Instance.SetProgress(MetagameProgress.P3_ReachedAlphaCentauri);


        Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
        if (isFirstPlay) {
            Singleton<SpeechAudioManager>.Instance.PlaySequence("EmperorSpeechCentuari", true, 0);
        } else {
            Singleton<SpeechAudioManager>.Instance.PlaySequence("EmperorSpeechCentuariRepeat", true, 0);
        }

        // The emperor's speech animator stays off while the sequence plays; onSpeechFinished
        // switches it back on.
        Singleton<SpeechAudioManager>.Instance.GetSpeakerDefinition(SpeakerNames.Emperor).SpeechAnimator.enabled = false;
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("SpeechSequenceFinished", onSpeechFinished);

        if (isFirstPlay) {
            // Expects the station scene to exist already; on a first play it comes from
            // switchTVScreens at the lift's halfway point.
            _centauriStationScene.GetComponent<Animator>().Play("Intro", 0, 0);
            Singleton<DelegateScheduler>.Instance.Schedule (startSpawningJetpackBots, JetpackBotSpawnTime);
            DramaticPillar[] pillars = Singleton<LevelManager>.Instance.GetCurrentLevelTransform().GetComponentsInChildren<DramaticPillar>();
            for (int i = 0; i < pillars.Length; i++) {
                pillars[i].GrabNearestEnemyAndStartMoving();
            }

        } else {
            // On a repeat visit the intro and bot spawning are skipped, and the pillars use their
            // faster override tween.
            DramaticPillar[] pillars = Singleton<LevelManager>.Instance.GetCurrentLevelTransform().GetComponentsInChildren<DramaticPillar>();
            for (int i = 0; i < pillars.Length; i++) {
                pillars[i].GrabNearestEnemyAndStartMovingQuickly();
            }
        }
    }

    void startSpawningJetpackBots () {
        _centauriStationScene.BeginSpawningJetpackBots();
    }

    void onSpeechFinished () {
        Singleton<EmperorArrivalManager>.Instance.StopGenericSpeechSequence();
        Singleton<SpeechAudioManager>.Instance.GetSpeakerDefinition(SpeakerNames.Emperor).SpeechAnimator.enabled = true;
    }

    /// <summary>
    /// Ignores any level whose trigger is not P3; the P4 check means harvesting starts only once
    /// for that progress state.
    /// </summary>
    void onlevelDefeatedOrPlayerKilled () {
        if (Singleton<LevelManager>.Instance.GetLastSpawnedLevelDescription().ProgressTrigger != MetagameProgress.P3_ReachedAlphaCentauri) { return; }

        if (!Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P4_HarvestStarted)) {
            Singleton<MetagameProgressManager>.Instance.SetProgress(MetagameProgress.P4_HarvestStarted);
            startHarvestingHumans();
        }
    }


    void Update () {
        if (_isHarvestingActive) {
            HumanHarvestRate harvestRate = HarvestRates[_harvestIndex];
            // Floors the count and advances _lastHarvestTime by just the time those humans took.
            // For example, at 2.5 per second after 1.0 s, 2 humans are added and the clock moves
            // 0.8 s, so 0.2 s carries over to the next frame.
            int humansProcessed = Mathf.FloorToInt(harvestRate.HumansPerSecond * (Time.time - _lastHarvestTime));
            if (humansProcessed > 0) {
                _lastHarvestTime += humansProcessed / harvestRate.HumansPerSecond;
                Singleton<GameDataManager>.Instance.IncreaseNumHumansInStorage(humansProcessed);
            }

            // A TransitionRateAfter of 0 keeps the current stage forever; otherwise the next stage
            // starts once storage exceeds that count.
            if (harvestRate.TransitionRateAfter > 0 && Singleton<GameDataManager>.Instance.GetNumHumansInStorage() > harvestRate.TransitionRateAfter) {
                _harvestIndex++;
            }
        }
    }

    /// <summary>
    /// Resets the harvest clock and starts again from stage 0, so humans from earlier time are not
    /// counted.
    /// </summary>
    public void startHarvestingHumans () {
        _isHarvestingActive = true;
        _lastHarvestTime = Time.time;
        _harvestIndex = 0;

        if (_centauriStationScene != null) {
            _centauriStationScene.HumansInStorageCanvas.gameObject.SetActive(true);
        }
        if (_centauriStationScene != null) {
            _centauriStationScene.TransitionToHarvestInProgressIfNotAlreadyThere();
        }
    }

    public bool IsHarvestingActive () {
        return _isHarvestingActive;
    }

    /// <summary>
    /// The scene always plays its explosion; the save and the P5 progress happen only the first
    /// time.
    /// </summary>
    public void ExplodeStation () {
        _centauriStationScene.ExplodeStation();

        if (!Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P5_DestroyedAlphaCentauri)) {
            // We're saving the data here so we can keep the status of the blue escaped human on the
            // post-game stats screen
            Singleton<MetagameProgressManager>.Instance.SaveSecondEscapedHumanData();
            // Reaching P5 means the next visibility refresh destroys the scene and stops
            // harvesting.
            Singleton<MetagameProgressManager>.Instance.SetProgress(MetagameProgress.P5_DestroyedAlphaCentauri);
        }
    }
}
