/*
 * Holds a purchase response's gacha pools and any received robot parts.
 */
using System.Collections.Generic;

public class GachaDTO
{
	public List<GachaPoolInfoDTO> gachaPools;
	public List<RobotPart> receivedParts;
}
