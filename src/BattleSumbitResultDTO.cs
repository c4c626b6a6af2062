/*
 * Carries whether the battle was won and the ids of the prizes awarded.
 */
using System.Collections.Generic;

public class BattleSumbitResultDTO
{
	public bool BattleWon;
	public List<string> BattlePrizesIds;
}
