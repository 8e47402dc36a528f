/*
 * Holds three assigned audio sources, plays each on request, and loads the scene named Gameplay by
 * name when GoToNextScene is called.
 */
using UnityEngine;

public class AlladorSplashAnimation : MonoBehaviour {


    public AudioSource WhooshAudio;
    public AudioSource BarkAudio;
    public AudioSource ZapAudio;

    public void PlayWhooshSound () {
        WhooshAudio.Play();
    }

    public void PlayBarkSound () {
        BarkAudio.Play();
    }

    public void PlayZapSound () {
        ZapAudio.Play();
    }

    public void GoToNextScene () {
        Application.LoadLevel("Gameplay");
    }
}
