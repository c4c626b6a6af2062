/*
 * Serializable event record with name, date window, dance master and dance asset.
 */
using System;

[Serializable]
public class EventInfoDTO {
    public string ID;

    public string Name;
    public string Description;

    public DateTime StartDate;
    public DateTime EndDate;

    public string DanceMaster;

    public string DanceAssetIdentifier;
}
