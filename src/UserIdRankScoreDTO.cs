/*
 * Serializable ranking row: user id and name, a long rank and a double score.
 */
using System;

[Serializable]
public class UserIdRankScoreDTO {
    public string UserId;

    public string UserName;

    public long Rank;

    public double Score;
}
