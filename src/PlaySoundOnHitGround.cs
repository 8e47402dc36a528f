/*
 * Plays a sound when the object collides with something tagged "Environment". An array set through
 * SetClip takes priority over a single clip. If neither is set, nothing plays.
 */
using UnityEngine;

public class PlaySoundOnHitGround : MonoBehaviour {


    private AudioClipDefinition _audioClip;
    private AudioClipDefinition[] _audioClips;

    private Vector3 _positionOfLastCollision;
    private bool _hasCollided;

    public void SetClip(AudioClipDefinition audioClipToPlay) {
        _audioClip = audioClipToPlay;
    }

    public void SetClip(AudioClipDefinition[] audioClipsToPlay) {
        _audioClips = audioClipsToPlay;
    }

    void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.tag == "Environment") {
            if (_hasCollided) {
                // Contacts within 0.33 units of the last one stay silent, but they still move the
                // stored position. Example: contacts at x=0, 0.2 and 0.5 play only the first
                // sound, because each step is under 0.33.
                if ((transform.position - _positionOfLastCollision).magnitude < 0.33f) {
                    _positionOfLastCollision = transform.position;
                    return;
                }
            }

            _positionOfLastCollision = transform.position;
            _hasCollided = true;
            if (_audioClips != null) {
                Singleton<AudioManager>.Instance.PlayClipAtTransform(_audioClips, transform, 0f, false, 1f);
            } else if (_audioClip != null) {
                Singleton<AudioManager>.Instance.PlayClipAtTransform(_audioClip, transform, 0f, false, 1f);
            }
        }
    }
}
