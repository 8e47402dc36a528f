/*
 * Applies one speed multiplier to both the move area that pushes objects and every scrolling
 * material, so the belt's visuals and its motion stay in step.
 */
using UnityEngine;

public class ConveyorBelt : MonoBehaviour 
{
    public ConveyorMoveArea MoveArea;
    public ScrollMaterial[] ScrollMaterials;

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        MoveArea.SetSpeedMultiplier(speedMultiplier);

        for(int i = 0; i < ScrollMaterials.Length; i++)
        {
            ScrollMaterials[i].SetSpeedMultiplier(speedMultiplier);
        }
    }
}
