/*
 * Serializable reward record linking an event, a point amount and reward identifiers.
 */
using System;

[Serializable]
public class EventRewardInfoDTO {
    public string EventID;

    public int EventPoints;

    public string RewardType;

    public string RewardID;
}
