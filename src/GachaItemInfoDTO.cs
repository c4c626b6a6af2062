/*
 * Serializable gacha item entry: pool, item type and id, and an integer probability.
 */
using System;

[Serializable]
public class GachaItemInfoDTO {

    public string PoolIdentifier;
    public string ItemType;
    public string ItemID;
    public int Probability;
}
