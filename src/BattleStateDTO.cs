/// <summary>
/// State of a battle, sent by name.
/// </summary>
public enum BattleStateDTO
{
    Challenged,
    Started,
    Finished,
    Rejected,
    Surrendered,
    Deleted
}
