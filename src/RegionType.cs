/// <summary>
/// Body part a tap region covers.
/// </summary>
public enum RegionType
{
	Head,
	Torso,
	LeftArm,
	RightArm,
	LeftLeg,
	RightLeg
}
