/*
 * Marks a camera pose in the scene and carries the field of view to use there.
 */
using UnityEngine;

public class ArenaCameraTarget : MonoBehaviour
{
	public float TargetFieldOfView;
}
