using System;
using System.Collections.Generic;

/// <summary>
/// Game info record for one kind of part. Type is the slot in lower case: legs, torso, arm_left,
/// arm_right or head.
/// </summary>
[Serializable]
public class RobotPartInfoDTO {
    public int ID;
    public string DataKey;
    public string Name;
    public string Type;
    public string DisplayableType;
    public string AssetIdentifier;
    public string SetIdentifier;
    public int Rarity;
    public int ResellValue;
    /// <summary>
    /// Score bonus fraction for button hits on this part when the dance's affinity matches its set.
    /// </summary>
    public float AffinityBonus;
    public string WhereToUse;
    public int ClassID;

    public List<string> Locations = new List<string>();
}
