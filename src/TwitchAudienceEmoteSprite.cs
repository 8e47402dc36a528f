/*
 * Animates an emote image. It grows from StartScale to TargetScale over TimeToScaleUp, then swings
 * between TargetScale and TargetScale2 every WobbleTime, and drifts by Speed per second if
 * MovePosition is set. StartAnimating restarts the growth. OnSpriteLoaded fills a SpriteRenderer
 * or, failing that, a UI Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchAudienceEmoteSprite : MonoBehaviour
{
    public Vector3 Speed;
    public bool MovePosition;
    public float TargetScale;
    public float TargetScale2;
    public float StartScale;
    public float TimeToScaleUp;
    public float WobbleTime;

    float _startScaleTime;
    float _startWobbleTime;
    bool _isWobblingToFirst;

    public void StartAnimating()
    {
        transform.localScale = Vector3.one * StartScale;
        _startScaleTime = Time.time;
        _isWobblingToFirst = true;
    }

    public void OnSpriteLoaded(Sprite sprite)
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            renderer.sprite = sprite;
        }
        else
        {
            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.sprite = sprite;
            }
        }
    }

    void Update()
    {
        if (MovePosition)
        {
            transform.position += Speed * Time.deltaTime;
        }

        // Example: StartScale 0, TargetScale 1, TimeToScaleUp 0.5; 0.25 s after StartAnimating the
        // scale is 0.5.
        if (Time.time < _startScaleTime + TimeToScaleUp)
        {
            // Grows from StartScale to TargetScale over TimeToScaleUp.
            transform.localScale = Vector3.one * (StartScale + (Time.time - _startScaleTime) / TimeToScaleUp * (TargetScale - StartScale));
        }
        else
        {
            // StartAnimating sets _isWobblingToFirst to true. So when the wobble timer has already
            // lapsed, the first flip here makes it false, and the scale carries on from
            // TargetScale toward TargetScale2.
            if (Time.time > _startWobbleTime + WobbleTime)
            {
                _isWobblingToFirst = !_isWobblingToFirst;
                _startWobbleTime = Time.time;
            }

            if (_isWobblingToFirst)
            {
                float currScale = TargetScale2 + (TargetScale - TargetScale2) * (Time.time - _startWobbleTime) / WobbleTime;
                transform.localScale = Vector3.one * currScale;
            }
            else
            {
                float currScale = TargetScale + (TargetScale2 - TargetScale) * (Time.time - _startWobbleTime) / WobbleTime;
                transform.localScale = Vector3.one * currScale;
            }
        }
    }
}
