/// <summary>
/// Seven mech body parts: head, torso, spine, then left and right limbs.
/// </summary>
public enum MechBodyPartType
{
	Head,
	Torso,
	Spine,
	LeftArm,
	RightArm,
	LeftLeg,
	RightLeg
}
