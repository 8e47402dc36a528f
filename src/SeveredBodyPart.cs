/*
 * Component on a severed piece that holds a reference to a MechBodyPart.
 */
using UnityEngine;

public class SeveredBodyPart : MonoBehaviour
{
	public MechBodyPart RootBodyPart;
}
