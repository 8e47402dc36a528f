/*
 * Sword variant of the blade area. After striking an opponent, it feeds the blade's edge positions
 * to SwordLineRenderManager under the current attack ID.
 */
using UnityEngine;

public class SwordHitArea : BladeCutArea
{    
    private bool _addToLineRenderer;
    private float _timeSinceAddedSwordPoints;

    public override void SetDamageActive(bool isEnabled)
    {
        base.SetDamageActive(isEnabled);

        // Each enable or disable stops trail points until the next strike.
        _addToLineRenderer = false;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if(_isDamageActive && _addToLineRenderer)
        {
            _timeSinceAddedSwordPoints += Time.deltaTime;

            // Points are added at most about every 0.01 seconds, and only for the rest of an
            // attack that has struck someone.
            if(_timeSinceAddedSwordPoints >= 0.01)
            {
                Singleton<SwordLineRenderManager>.Instance.AddPoints(_attackID, EdgePoint1.position, EdgePoint2.position);
                _timeSinceAddedSwordPoints = 0;
            }            
        }
    }

    protected override void onStruckOpponent(FirstPersonMover limbOwner)
    {
        Owner.OnStruckOpponent(limbOwner, _attackID);
        _addToLineRenderer = true;
    }

    public void OnCollidedWithSword(FirstPersonMover opponent)
    {
        Owner.OnSwordHitSword(opponent);
    }
}
