/*
 * Serializable robot setup naming one part GUID per body slot, plus a circuit board ID.
 */
using System;

[Serializable]
public class UserRobotConfigurationDTO {

	public string LegsGUID;
    public string TorsoGUID;
    public string ArmLeftGUID;
    public string ArmRightGUID;
    public string HeadGUID;
	public string AccessoryGUID;

    public string CircuitBoardID;
}
