/// <summary>
/// A part or circuit board as a screen shows it. Without robotPartInfoDTO it is a circuit board.
/// </summary>
public class RobotPartData
{
	public RobotPart robotPart;
	public RobotPartInfoDTO robotPartInfoDTO;
	public CircuitBoardInfoDTO circuitBoard;

	public bool IsCircuitBoard
	{
		get { return circuitBoard != null; }
	}

	/// <summary>
	/// The icon asset: "AssetIdentifier_Type_icon" for a part, "AssetIdentifier_icon" for a board.
	/// </summary>
	public string Icon
	{
		get
		{
			if (IsCircuitBoard)
			{
				return circuitBoard.AssetIdentifier + "_icon";
			}
			return robotPartInfoDTO.AssetIdentifier + "_" + robotPartInfoDTO.Type + "_icon";
		}
	}
}
