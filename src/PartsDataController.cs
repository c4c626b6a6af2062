using System.Collections.Generic;

/// <summary>
/// Legacy part lookup over the game info's robot parts.
/// </summary>
public class PartsDataController
{
	public enum PartsType
	{
		PT_None
	}

	/// <summary>
	/// PT_None filters nothing, so it lists every part.
	/// </summary>
	public List<RobotPartInfoDTO> FindPartListByType(PartsType type)
	{
		return new List<RobotPartInfoDTO>(Singleton<GameParameters>.Instance.GameInfo.RobotParts);
	}
}
