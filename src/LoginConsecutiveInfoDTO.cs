using System;

/// <summary>
/// Reward for a day of consecutive logins; 0 nuts and bolts means a prize pool day.
/// </summary>
[Serializable]
public class LoginConsecutiveInfoDTO {
    public int NumberOfLogins;
    public int NutsBoltsAmounts;
}
