/// <summary>
/// What a dance did to one worn part. A changed part ID means it evolved; durability going to 0
/// means it busted.
/// </summary>
public class RobotPartDanceResultReturnDTO
{
    public int OldRobotPartID;
    public int NewRobotPartID;
    public int OldLevel;
    public int NewLevel;
    public int OldXP;
    public int NewXP;
    public int OldDurability;
    public int NewDurability;
}
