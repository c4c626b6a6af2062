using System;
using System.Collections.Generic;

/// <summary>
/// Game info record for a robot set. Wearing all five parts of a set with its circuit board adds
/// Bonus to the board's completion score.
/// </summary>
[Serializable]
public class RobotSetInfoDTO {
    public string ID;
    public string SetIdentifier;
    public List<string> Affinitys = new List<string>();
    public float Bonus;
    public string CircuitBoardID;
}
