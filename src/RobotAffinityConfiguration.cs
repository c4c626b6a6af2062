/// <summary>
/// The affinity of each worn part of a robot, and whether all five come from one set.
/// </summary>
public class RobotAffinityConfiguration
{
	public PartAffinity Legs;
	public PartAffinity Torso;
	public PartAffinity ArmLeft;
	public PartAffinity ArmRight;
	public PartAffinity Head;

	public bool IsAffinityRobotSet;

	public int Length
	{
		get { return 5; }
	}

	/// <summary>
	/// Order is legs, torso, left arm, right arm, head. Returns the field's own instance, so a
	/// change through the indexer shows in the field.
	/// </summary>
	public PartAffinity this[int index]
	{
		get
		{
			switch (index)
			{
			case 0:
				return Legs;
			case 1:
				return Torso;
			case 2:
				return ArmLeft;
			case 3:
				return ArmRight;
			case 4:
				return Head;
			default:
				throw new System.IndexOutOfRangeException();
			}
		}
	}
}
