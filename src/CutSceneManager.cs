/*
 * Coordinates cutscene props and one-off overrides. It keeps a music override and a first-level
 * intro speech override, and each is used once and then cleared. It runs the clone construction
 * sequence: it locks input, swaps the animators, announces the human's name, pushes the player
 * back, plays the intro speech and then restores control. It spawns and tracks the garbage bot
 * escape scene, and HideCutsceneGameObjects resets all of these objects.
 */
using UnityEngine;
using System.Collections;

public class CutSceneManager : Singleton<CutSceneManager> {

    public GameObject CityEscapeArea;
    public GhostWin1Cutscene GhostWinCutscene;
    public GarbageEscapeCutscene GarbageEscapeCutScene;
    public GarbageBotEscapeScene GarbageBotEscapeScenePrefab;
    public GhostLowerForcefieldCutscene GhostLowerForcefieldPrefab;
    public ParticleSystem ConstructionPushVFX;

    private string _storyModeFirstLevelIntroSpeechOverride;
    private IEnumerator _constructionRoutine;
    private AudioClipDefinition _musicOverride;
    private GarbageBotEscapeScene _garbageBotEscapeScene;

    public void SetLevelMusicOverride (AudioClipDefinition musicClip) {
        _musicOverride = musicClip;
    }

    /// <summary>
    /// Returns the stored clip and clears it, so an override applies to one request only; null
    /// means no override.
    /// </summary>
    public AudioClipDefinition GetAndClearMusicOverride () {
        AudioClipDefinition overrideClip = _musicOverride;
        _musicOverride = null;
        return overrideClip;
    }

    public void ShowCityEscapeArea () {
        CityEscapeArea.SetActive(true);
    }

    public void ShowGhostLowerForcefield () {
        GhostLowerForcefieldCutscene scene = GameObject.Instantiate(GhostLowerForcefieldPrefab);
        scene.Initialize();
        Singleton<ArenaArrowManager>.Instance.GarbageEscapeArrows.SetActive(true);
    }

    /// <summary>
    /// Resets every cutscene object, including destroying any live garbage bot escape scene, so the
    /// next level starts clean.
    /// </summary>
    public void HideCutsceneGameObjects () {
        CityEscapeArea.SetActive(false);
        GhostWinCutscene.gameObject.SetActive(false);
        GarbageEscapeCutScene.CleanUpCutscene();
        ConstructionPushVFX.enableEmission = false;

        Singleton<ArenaArrowManager>.Instance.GarbageEscapeArrows.SetActive(false);

        Singleton<SpeechAudioManager>.Instance.ClearSpeechAnimatorOverrides();

        if (_garbageBotEscapeScene != null) {
            GameObject.Destroy(_garbageBotEscapeScene.gameObject);
            _garbageBotEscapeScene = null;
        }

    }

    public void StartConstructionSequence (FirstPersonMover player) {
        // Stopping the previous routine keeps two sequences from fighting over the same animators
        // and input.
        if (_constructionRoutine != null) { StopCoroutine(_constructionRoutine); }

        // Make sure character has sword drawn
        player.GetCharacterModel().SetUpperAnimator(Singleton<WeaponManager>.Instance.DefaultUpperBodyAnimator);
        player.SetEquippedWeaponType(WeaponType.Sword);

        // Animate the character
        ConstructionProps constructionProps = player.GetCharacterModel().ConstructionProps;
        // The upper controller saved here is the default one set above, so the restore step
        // returns the default pose.
        constructionProps.OverrideAnimationControllers(player);
        player.CameraHolderAnimator.Play("ConstructionSequence", 0, 0);
        player.GetComponent<PlayerInputController>().enabled = false;
        _constructionRoutine = playConstructionSequence(player);
        StartCoroutine(_constructionRoutine);

        HumanFactSet humanFacts = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts();
        Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.ActivateClone, 0f);
        // The last-name clip is chained in the first-name clip's callback, so the two play in
        // order.
        Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("Name_" + humanFacts.FirstName, SpeakerNames.NameAnnouncer, 1, () => {
            Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("Name_" + humanFacts.LastName, SpeakerNames.NameAnnouncer, 0f, null, 0f);
        }, -0.3f);

    }

    /// <summary>
    /// Timeline from the start: the push VFX and sound begin at 5.75 s, the kickback comes at 6 s,
    /// the intro speech at 7 s, and control returns at 10 s.
    /// </summary>
    IEnumerator playConstructionSequence (FirstPersonMover player) {
        ConstructionPushVFX.enableEmission = false;

        yield return new WaitForSeconds(2);

        yield return new WaitForSeconds(3.75f);

        ConstructionPushVFX.enableEmission = true;
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.PushEnergy, 0f);
        yield return new WaitForSeconds(0.25f);

        // get a little bit of a kickback
        player.GetComponent<Rigidbody>().velocity = new Vector3(-30, 5, 0);

        yield return new WaitForSeconds(1);

        playFirstLevelintroSpeech();

        yield return new WaitForSeconds(3);


        // Restore animator settings, allowing player to control their character again
        ConstructionPushVFX.enableEmission = false;
        // Restore the legs and input before the upper animator, and destroy the props last,
        // because the restore methods still read them through the character model.
        player.GetCharacterModel().ConstructionProps.RestoreLegsAnimator();
        player.GetComponent<PlayerInputController>().enabled = true;
        player.GetCharacterModel().ConstructionProps.RestoreUpperAnimator();
        player.GetCharacterModel().DestroyConstructionProps();

        // Clearing this tells the next StartConstructionSequence that no routine needs stopping.
        _constructionRoutine = null;
    }


    /// <summary>
    /// The override is used once and only in story mode; outside story mode it stays stored while
    /// the normal level intro plays.
    /// </summary>
    void playFirstLevelintroSpeech () {
        if (_storyModeFirstLevelIntroSpeechOverride != null && Singleton<GameFlowManager>.Instance.IsStoryMode()) {
            Singleton<SpeechAudioManager>.Instance.PlaySequence(_storyModeFirstLevelIntroSpeechOverride, true, 0f);
            _storyModeFirstLevelIntroSpeechOverride = null;
        } else {
            Singleton<GameFlowManager>.Instance.PlayCurrentLevelIntroSpeech();
        }
    }

    public void SetStoryModeFirstLevelIntroSpeechOverride (string speechOverride) {
        _storyModeFirstLevelIntroSpeechOverride = speechOverride;
    }



    public void StartGarbageBotEscape () {
        ShowCityEscapeArea();
        // The reference is kept so HideCutsceneGameObjects can destroy the scene, and so other
        // code can reach it through GetGarbageBotEscapeScene.
        _garbageBotEscapeScene = GameObject.Instantiate(GarbageBotEscapeScenePrefab);
        _garbageBotEscapeScene.Initialize();
    }

    public GarbageBotEscapeScene GetGarbageBotEscapeScene () {
        return _garbageBotEscapeScene;
    }



}
