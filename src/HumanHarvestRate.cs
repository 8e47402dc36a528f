/*
 * One harvest stage: humans per second, and the storage count that ends the stage.
 */
using UnityEngine;

[System.Serializable]
public class HumanHarvestRate {
    public float HumansPerSecond;
    public int TransitionRateAfter;
}
