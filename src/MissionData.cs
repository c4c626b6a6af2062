using System.Collections.Generic;

/// <summary>
/// Legacy mission record read by the battle reward roulette: the prizes of the current mission.
/// No mission runs unless one is set, so the current one starts with no prizes.
/// </summary>
public class MissionData
{
	public class MissionPrizes
	{
		public List<PrizeItemInfoDTO> Items = new List<PrizeItemInfoDTO>();
	}

	public static MissionData Current = new MissionData();

	public MissionPrizes Prizes = new MissionPrizes();
}
