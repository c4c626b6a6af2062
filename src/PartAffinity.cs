using System;
using System.Collections.Generic;

/// <summary>
/// The affinity of one worn part, taken from its set: the song types it is tuned for, its score
/// bonus and the set's bonus.
/// </summary>
public class PartAffinity
{
	public string SetID;
	public List<string> Affintys = new List<string>();
	public float AffinityBonus;
	public float AffinitySetBonus;

	public PartAffinity(RobotPart part)
		: this(part == null ? null : Singleton<GameParameters>.Instance.GameInfo.GetRobotPartInfoDTOById(part.RobotPartInfoID))
	{
	}

	/// <summary>
	/// A missing part or one without a set gets a SetID of its own, so it never completes a set.
	/// </summary>
	public PartAffinity(RobotPartInfoDTO info)
	{
		SetID = Guid.NewGuid().ToString();
		if (info == null)
		{
			return;
		}

		RobotSetInfoDTO set = Singleton<GameParameters>.Instance.GameInfo.RobotSets.Find(s => s.SetIdentifier == info.SetIdentifier);
		if (set == null)
		{
			return;
		}

		SetID = set.ID;
		Affintys = set.Affinitys;
		AffinityBonus = info.AffinityBonus;
		AffinitySetBonus = set.Bonus;
	}
}
