using System;

/// <summary>
/// Reward for reaching a total number of logins.
/// </summary>
[Serializable]
public class LoginMilestoneInfoDTO {
    public int NumberOfLogins;
    public string ItemType;
    public string ItemID;
    public int Amount;
    public string IconAssetIdentifier;
}
