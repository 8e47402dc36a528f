/*
 * Rises from MinY to MaxY over UpTime with damage on, then falls back over DownTime with damage
 * off, and deactivates itself at the bottom.
 */
using UnityEngine;

public class FloorSpike : MonoBehaviour 
{
    public float MinY;
    public float MaxY;

    public float UpTime;
    public float DownTime;

    private Vector3 _travelSpeed;
    private bool _goingUp;

    public void StabUp()
    {
        gameObject.SetActive(true);
        transform.localPosition = new Vector3(transform.localPosition.x, MinY, transform.localPosition.z);
        // For example, MinY 0, MaxY 2 and UpTime 0.5 give a rise of 4 units per second.
        _travelSpeed = new Vector3(0, (MaxY - MinY)/UpTime, 0);
        GetComponent<BladeCutArea>().SetDamageActive(true);
    }

    private void Update()
    {
        transform.localPosition += _travelSpeed * Time.deltaTime;
        if(_travelSpeed.y > 0)
        {
            if(transform.localPosition.y > MaxY)
            {
                // Clamped to MaxY so the last frame's overshoot does not carry into the descent.
                transform.localPosition = new Vector3(transform.localPosition.x, MaxY, transform.localPosition.z);
                _travelSpeed = new Vector3(0, (MinY - MaxY)/DownTime, 0);
                GetComponent<BladeCutArea>().SetDamageActive(false);
            }
        }
        else if(_travelSpeed.y < 0)
        {
            if(transform.localPosition.y < MinY)
            {
                // Deactivation stops Update. StabUp reactivates the spike and resets its height.
                gameObject.SetActive(false);
            }
        }
    }
}
