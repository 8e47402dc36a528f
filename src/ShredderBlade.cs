/*
 * Turns on damage for every assigned cut area once, at start.
 */
using UnityEngine;

public class ShredderBlade : MonoBehaviour
{
    public BladeCutArea[] BladeCutAreas;
    void Start()
    {
        for(int i = 0; i < BladeCutAreas.Length; i++)
        {
            BladeCutAreas[i].SetDamageActive(true);
        }
    }
}
