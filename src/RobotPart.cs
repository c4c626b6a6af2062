using System;

/// <summary>
/// One part the user owns; RobotPartInfoID points at its RobotPartInfoDTO in the game info.
/// </summary>
[Serializable]
public class RobotPart {
    public string GUID;
    public int RobotPartInfoID;
    public int Level;
    public int XP;
    /// <summary>
    /// 0 means the part is busted and shows damaged.
    /// </summary>
    public int Durability;
    public DateTime EarnedDate;
}
