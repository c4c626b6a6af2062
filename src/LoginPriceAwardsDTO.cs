/*
 * Serializable login reward state: milestone and consecutive login counts, the consecutive prize,
 * and info lists for both reward tracks. It also holds icon names, robot parts, date-key lists and
 * a gacha pool list. All collections are auto-properties without initializers, so they are null
 * until assigned.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LoginPriceAwardsDTO
{
    public LoginPriceAwardsDTO()
    {
    }

    public int MilestoneNumberOfLogins { get; set; }

    public int ConsecutiveNumberOfLogins { get; set; }

    public PrizeItemInfoDTO ConsecutivePrize { get; set; }
    public List<LoginMilestoneInfoDTO> LoginMilestoneInfoList { get; set; }
    public List<LoginConsecutiveInfoDTO> LoginConsecutiveInfoList { get; set; }

    public List<string> ConsecutiveIcons { get; set; }

    public List<RobotPart> MilestoneParts { get; set; }
    public List<RobotPart> ConsecutiveParts { get; set; }

    public List<string> MilestonePartsPoolDateKeys { get; set; }

    public List<string> MilestoneCircuitBoardsDateKeys { get; set; }

    public List<string> ConsecutiveCircuitBoardsDateKeys { get; set; }

    public List<GachaPoolInfoDTO> LoginGachaPool { get; set; }
}
