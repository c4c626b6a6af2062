/// <summary>
/// Kind of a freestyle gesture.
/// </summary>
public enum MoveType
{
	Tap
}
