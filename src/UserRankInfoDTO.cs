/*
 * Serializable rank entry: rank number, required XP and maximum battery.
 */
using System;

[Serializable]
public class UserRankInfoDTO {
    public int Rank;

    public int RequiredXP;

    public int MaxBattery;
}
