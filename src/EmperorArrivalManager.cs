/*
 * Drives the emperor's first arrival and his later throne animations. Initialize shows or hides
 * the emperor section from saved progress and game mode, and this check runs again on restart or
 * data reset. When a level spawns with the arrival trigger and that progress is not yet saved, the
 * enemies are hidden and the reveal waits for the arena lift. Animation events then call
 * OnEmperorStartedFalling and OnEmperorLanded. Landing starts the speech and saves progress, and
 * the last sentence flies the hidden enemies down from the hangar before their AI and physics come
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmperorArrivalManager : Singleton<EmperorArrivalManager>
{
    public GameObject EmperorSectionGO;
    public Animator EmperorSectionAnimator;
    public CharacterModel EmperorCharacterModel;
    public Transform BattleCruiserHangarSpawnPoint;
    public GameObject BattleCruiserGO;
    public ITweenHash SpiderMoveHash;
    public Transform SpiderMoveWayPoint;

    public Transform SmallLandingVFXPrefab;
    public Transform BigLandingVFXPrefab;

    /// <summary>
    /// Enemies disabled by hideEnemies. makeEnemiesFlyDownFromSpaceship, showLandingVFX and
    /// activateEnemiesAgain all loop over this same list, so it must be filled before the last
    /// speech sentence starts.
    /// </summary>
    private List<Character> _hiddenEnemyCharacters;

    public void Initialize()
    {
        // Runs here and again on each restart or metagame reset, so the section follows saved
        // progress.
        refreshEmperorVisibilty();
        Singleton<GlobalEventManager>.Instance.AddEventListener<MetagameProgress>("LevelSpawnedWithProgressTrigger", onLevelSpawnedWithProgressTrigger);

        Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", refreshEmperorVisibilty);
        Singleton<GlobalEventManager>.Instance.AddEventListener("MetagameDataReset", refreshEmperorVisibilty);
    }

    void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<MetagameProgress>("LevelSpawnedWithProgressTrigger", onLevelSpawnedWithProgressTrigger);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("MetagameDataReset", refreshEmperorVisibilty);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", refreshEmperorVisibilty);
    }

    private void refreshEmperorVisibilty()
    {
        bool hasReached = Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P1_EmperorArrived);
        // Endless and Twitch modes show the emperor as already revealed, whatever the saved
        // progress.
        if (hasReached || Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless || Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Twitch)
        {
            EmperorSectionGO.SetActive(true);
            // Playing "Revealed" from time 0 sets the post-arrival state without replaying the
            // reveal.
            EmperorSectionAnimator.Play("Revealed", 0, 0f);
        }
        else
            EmperorSectionGO.SetActive(false);
    }

    public void SetBattleCruiserVisible(bool visible)
    {
        BattleCruiserGO.SetActive(visible);
    }

    private void onLevelSpawnedWithProgressTrigger(MetagameProgress progressTrigger)
    {
        // The progress check stops the sequence from running again once OnEmperorLanded has saved
        // P1_EmperorArrived.
        if (progressTrigger == MetagameProgress.P1_EmperorArrived
            && !Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P1_EmperorArrived))
        {
            // The reveal starts when the lift reaches the arena, not when the level spawns.
            Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("ArenaLiftArrivedAtArena", startEmperorArrivalSequence);
            EmperorSectionGO.SetActive(true);
            Singleton<CutSceneManager>.Instance.SetLevelMusicOverride(Singleton<AudioLibrary>.Instance.EmperorSpeechMusic);

            // Invoke looks the method up by name, so renaming hideEnemies silently breaks this 0.2
            // second delayed call.
            Invoke("hideEnemies", .2f);
        }
    }

    void hideEnemies()
    {
        // Keeps the returned list so the same characters can be moved and re-enabled later; they
        // are deactivated, not destroyed.
        _hiddenEnemyCharacters = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            _hiddenEnemyCharacters[i].gameObject.SetActive(false);
        }
    }

    private void startEmperorArrivalSequence()
    {
        Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
        Singleton<SpeechAudioManager>.Instance.PlaySequence("EmperorArrives", true, 0f);
        EmperorSectionGO.SetActive(true);
        EmperorSectionAnimator.Play("Reveal", 0, 0f);
        // The emperor's speech animator stays off during the fall; OnEmperorLanded turns it back
        // on before his speech.
        Singleton<SpeechAudioManager>.Instance.GetSpeakerDefinition(SpeakerNames.Emperor).SpeechAnimator.enabled = false;
    }

    public void OnEmperorStartedFalling()
    {
        EmperorCharacterModel.PlayUpper("Falling");
        EmperorCharacterModel.PlayLegs("Falling");
    }

    public void OnEmperorLanded()
    {
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.EmperorLand);
        EmperorCharacterModel.PlayUpper("Land");
        EmperorCharacterModel.PlayLegs("Land");
        Singleton<PlayerCameraMover>.Instance.ShakeCamera(.1f, 1f);

        // Both listeners are registered before PlaySequence so neither speech event can be missed:
        // the fly-down starts at the last sentence and the throne animation when the sequence
        // ends.
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("LastSpeechSentenceInSequenceStarted", makeEnemiesFlyDownFromSpaceship);
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("SpeechSequenceFinished", onEmperorSpeechFinished);

        Singleton<SpeechAudioManager>.Instance.GetSpeakerDefinition(SpeakerNames.Emperor).SpeechAnimator.enabled = true;
        Singleton<SpeechAudioManager>.Instance.PlaySequence("EmperorSpeech1", true, 2f);
        // Once this is saved, later spawns skip the arrival and refreshEmperorVisibilty shows the
        // revealed state.
        Singleton<MetagameProgressManager>.Instance.SetProgress(MetagameProgress.P1_EmperorArrived);
    }

    private void makeEnemiesFlyDownFromSpaceship()
    {
        // Each enemy keeps its offset from the group's average position, so they fly as a
        // formation. Example: enemies at x=0 and x=4 give a centre of x=2; with the hangar at
        // x=10, entireMove is 8 and they start at x=8 and x=12.
        Vector3 currentCentreOfMass = Vector3.zero;
        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            currentCentreOfMass += _hiddenEnemyCharacters[i].transform.position;
        }
        currentCentreOfMass /= _hiddenEnemyCharacters.Count;
        Vector3 entireMove = BattleCruiserHangarSpawnPoint.position - currentCentreOfMass;
        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            _hiddenEnemyCharacters[i].gameObject.SetActive(true);
            // The AI is off and the body kinematic, so only the tween moves them until
            // activateEnemiesAgain.
            _hiddenEnemyCharacters[i].GetComponent<AIController>().enabled = false;
            _hiddenEnemyCharacters[i].GetComponent<Rigidbody>().isKinematic = true;
            // The midpoint is the shared waypoint plus this enemy's offset. endVec is where the
            // enemy was hidden, so each one lands back on its own spot.
            Vector3 waypointVec = SpiderMoveWayPoint.position + _hiddenEnemyCharacters[i].transform.position - currentCentreOfMass;
            Vector3 endVec = _hiddenEnemyCharacters[i].transform.position;
            _hiddenEnemyCharacters[i].transform.position += entireMove;
            ITweenMover mover = _hiddenEnemyCharacters[i].gameObject.AddComponent<ITweenMover>();
            mover.MoveTo(new Vector3[] { _hiddenEnemyCharacters[i].transform.position, waypointVec, endVec }, SpiderMoveHash, null);
        }

        // Landing effects fire when the travel time ends; AI and physics resume 0.3 seconds after
        // that.
        Singleton<DelegateScheduler>.Instance.Schedule(activateEnemiesAgain, SpiderMoveHash.TimeToTravel + .3f);
        Singleton<DelegateScheduler>.Instance.Schedule(showLandingVFX, SpiderMoveHash.TimeToTravel);
        // The second argument is the travel time minus the riser clip's length, which lines the
        // clip's end up with the end of the flight.
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.EmperorSpeechEndRiser, 
            SpiderMoveHash.TimeToTravel - Singleton<AudioLibrary>.Instance.EmperorSpeechEndRiser.Clip.length);
    }

    private void showLandingVFX()
    {
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.SpiderLand);
        Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.CombatMusic);
        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            // MortarWalker enemies get the big landing effect and all others the small one.
            Transform vfxPrefab = _hiddenEnemyCharacters[i] is MortarWalker ? BigLandingVFXPrefab : SmallLandingVFXPrefab;
            Transform vfx = GameObject.Instantiate(vfxPrefab);
            Vector3 adjustedPos = _hiddenEnemyCharacters[i].transform.position;
            // Each effect sits at floor height y = 0 under its enemy.
            adjustedPos.y = 0f;
            vfx.transform.position = adjustedPos;
        }
        Singleton<PlayerCameraMover>.Instance.ShakeCamera(.1f, .5f);
    }

    private void activateEnemiesAgain()
    {
        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            _hiddenEnemyCharacters[i].GetComponent<AIController>().enabled = true;
            _hiddenEnemyCharacters[i].GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    private void onEmperorSpeechFinished()
    {
        EmperorSectionAnimator.Play("ThroneEnter", 0, 0f);
        EmperorCharacterModel.PlayUpper("SitDown");
        EmperorCharacterModel.PlayLegs("SitDown");
    }

    /// <summary>
    /// Turns the throne to the back and plays the speech pose. StopGenericSpeechSequence turns it
    /// back to the front and seats the emperor again.
    /// </summary>
    public void PlayGenericSpeechSequence()
    {
        EmperorSectionAnimator.Play("ThroneBack", 0, 0f);
        EmperorCharacterModel.PlayUpper("Speech");
        EmperorCharacterModel.PlayLegs("Speech");
    }

    public void StopGenericSpeechSequence()
    {
        EmperorSectionAnimator.Play("ThroneBackToFront", 0, 0f);
        EmperorCharacterModel.PlayUpper("SitDown");
        EmperorCharacterModel.PlayLegs("SitDown");
    }
}
