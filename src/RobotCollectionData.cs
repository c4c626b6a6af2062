/// <summary>
/// One robot of the collection and which of its parts the user owns.
/// </summary>
public class RobotCollectionData
{
	public string robotName;
	public string assetIdentifier;
	public bool hasHead;
	public bool hasTorso;
	public bool hasLeftArm;
	public bool hasRightArm;
	public bool hasLegs;
}
