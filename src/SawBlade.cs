/*
 * Moves a blade back and forth between a start and an end point at constant speed in physics
 * steps, with each leg lasting the same move time. At each turnaround, only the cut area nearest
 * the blade's position one second ahead stays active. Once asked to stop, it halts on its next
 * arrival at the start and switches off spinning and damage. Rigidbodies entering its trigger are
 * flung away from it.
 */
using PicaVoxel;
using UnityEngine;

public class SawBlade : MonoBehaviour
{
    public BladeCutArea[] CutAreas;
    public Rotator BladeRotator;

    private float _moveTime;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private bool _movingToEnd = false;
    private Vector3 _moveVelocity;
    private float _timeElapsed;
    private bool _shouldStopWhenReturnedToStart = false;

    private bool _disableStopAtEndOfLevel = false;

    public void SetDisableStopAtEndOfLevel(bool value)
    {
        _disableStopAtEndOfLevel = value;
    }

    /// <summary>
    /// This takes effect only at the next return to start, and is ignored when the end-of-level
    /// stop has been disabled.
    /// </summary>
    public void StopWhenReturnedToStart()
    {
        if(_disableStopAtEndOfLevel)
        {
            return;
        }
        _shouldStopWhenReturnedToStart = true;
    }

    /// <summary>
    /// The start is the current position, and the fraction places the blade partway along the first
    /// leg with the elapsed time set to match. For example, start (0,0,0), end (10,0,0), time 2 and
    /// fraction 0.25 give position (2.5,0,0), velocity (5,0,0) and elapsed 0.5.
    /// </summary>
    public void SetMoveValues(Vector3 endPosition, float moveTime, float offsetFraction)
    {
        _endPosition = endPosition;
        _moveTime = moveTime;

        _startPosition = transform.position;
        transform.position = _startPosition + offsetFraction * (_endPosition - _startPosition);

        _movingToEnd = true;
        _moveVelocity = (_endPosition - _startPosition) / _moveTime;
        _timeElapsed = offsetFraction * moveTime;
    }

    void FixedUpdate()
    {
        _timeElapsed += Time.deltaTime;
        transform.position += _moveVelocity * Time.deltaTime;

        // When a leg's time is up, the position snaps to the leg's end to drop stepping drift, and
        // the velocity reverses.
        if(_timeElapsed > _moveTime)
        {
            if(_movingToEnd)
            {
                transform.position = _endPosition;
                _movingToEnd = false;

                _moveVelocity = (_startPosition - transform.position) / _moveTime;
            }
            else
            {
                transform.position = _startPosition;
                if(_shouldStopWhenReturnedToStart)
                {
                    BladeRotator.enabled = false;
                    for(int i = 0; i < CutAreas.Length; i++)
                    {
                        CutAreas[i].SetDamageActive(false);
                    }
                    enabled = false;
                    return;
                }
                _movingToEnd = true;
                _moveVelocity = (_endPosition - transform.position) / _moveTime;
            }
            
            _timeElapsed = 0;
            refreshBladesCuttingEnabled();
        }
    }
    private void refreshBladesCuttingEnabled()
    {
        // Adding the velocity itself looks one second ahead, so speed 5 predicts 5 units out.
        Vector3 predictedPosition = transform.position + _moveVelocity;

        BladeCutArea nearest = null;
        float minDist = -1;

        for (int i = 0; i < CutAreas.Length; i++)
        {
            float dist = (CutAreas[i].GetEdgePointCenter() - predictedPosition).magnitude;
            if(nearest == null || dist < minDist )
            {
                minDist = dist;
                nearest = CutAreas[i];
            }
        }

        for (int i = 0; i < CutAreas.Length; i++)
        {
            // Every cut area but the nearest is deactivated as a whole object.
            CutAreas[i].gameObject.SetActive(CutAreas[i] == nearest);
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.attachedRigidbody == null)
        {
            return;
        }

        Vector3 launchVector = collision.gameObject.transform.position - transform.position;
        // The height becomes 0.3 of a unit length, so after normalising and scaling to 15 the push
        // is mostly horizontal with a slight lift.
        launchVector.y = launchVector.normalized.magnitude * .3f;

        collision.attachedRigidbody.velocity = launchVector.normalized * 15f;
    }


}
