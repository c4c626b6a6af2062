/// <summary>
/// Part slots in robot order.
/// </summary>
public enum RobotPartType
{
	LEGS,
	TORSO,
	LEFT_ARM,
	RIGHT_ARM,
	HEAD
}
