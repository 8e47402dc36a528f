/*
 * Holds two assigned transforms that mark a building's minimum and maximum Z.
 */
using UnityEngine;

public class SpeedingBuilding : MonoBehaviour {

    public Transform MinZTransform;
    public Transform MaxZTransform;

}
