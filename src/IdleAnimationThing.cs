/*
 * Animator state behaviour that holds a FirstPersonMover owner and an animator layer hash.
 */
using UnityEngine;

public class IdleAnimationThing : StateMachineBehaviour
{
	private FirstPersonMover _owner;

	private int _idleLayerHash;
}
