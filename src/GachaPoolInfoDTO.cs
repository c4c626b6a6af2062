/*
 * Serializable gacha pool configuration: text, date window, category, currency and prices, a
 * weekday string, rarity bounds, a probability array and an item list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GachaPoolInfoDTO {

    public string PoolIdentifier;

    public string Name;
    public string Description;

    public DateTime StartDate;
    public DateTime EndDate;

    public string Category;

    public string Currency;

    public int Price;
    public int StepPrice;
    public int ItemCount;

    public string WeekDays;

    public int MaxRarity;
    public int MinRarity;

    public float[] probabilities;

    public List<GachaItemInfoDTO> Items;
}
