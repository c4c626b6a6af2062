/// <summary>
/// A part model to spawn on its own: the model prefab and its slot.
/// </summary>
public class RobotPartInfo
{
	public string model;
	public RobotPartType type;
}
