/// <summary>
/// The garage's part categories.
/// </summary>
public enum GarageFilter
{
	None,
	Head,
	Torso,
	LeftArms,
	RightArms,
	Legs,
	Accessories,
	CircuitBoards
}
