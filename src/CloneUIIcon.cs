using UnityEngine;

/// <summary>
/// One spare clone's icon in the clone UI; CloneUI makes one per clone.
/// </summary>
public class CloneUIIcon : MonoBehaviour
{
}
