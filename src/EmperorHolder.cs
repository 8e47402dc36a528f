/*
 * Moves ChildTransform's local height opposite to LegsCollider's local height, relative to both
 * values captured on enable. Example: if the legs rise 0.3 from their start, the child drops 0.3
 * from its own.
 */
using UnityEngine;

public class EmperorHolder : MonoBehaviour
{
    public Transform LegsCollider;
    public Transform ChildTransform;

    private float _floorStartPositionY;

    private Vector3 _localPos;
    private float _localStartY;

    private void OnEnable()
    {
        _floorStartPositionY = LegsCollider.localPosition.y;
        _localPos = ChildTransform.localPosition;
        _localStartY = _localPos.y;
    }

    private void Update()
    {
        _localPos.y = _localStartY - (LegsCollider.localPosition.y - _floorStartPositionY);
        ChildTransform.localPosition = _localPos;
    }
}
