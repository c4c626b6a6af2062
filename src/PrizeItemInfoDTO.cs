using System;

/// <summary>
/// A prize. ItemType says what ItemID names: a part DataKey, a circuit board ID, or nothing for
/// currencies, where Amount counts.
/// </summary>
[Serializable]
public class PrizeItemInfoDTO {
    public string ID;
    public string ItemType;
    public string ItemID;
    public int Amount;
    public string IconAssetIdentifier;
}
