/*
 * Serializable win and loss tally against one opponent user.
 */
using System;

[Serializable]
public class UserBattleScoreDTO {

    public string OpponentUserId;

	public int Wins;
    public int Losses;
}
