/// <summary>
/// Holds one turn's scores and hit counts. BattleDAL concatenates all twelve fields, in
/// alphabetical name order, to hash a submitted turn.
/// </summary>
public class BattleTurnScoresDTO
{
    public int TurnScore;
    public int PerfectScore;
    public int GoodScore;
    public int BadScore;
    public int PerfectCount;
    public int GoodCount;
    public int BadCount;
    public int MissCount;
    public int SpecialDance;
    public int FreeStyle;
    public int Combo;
    public int Magnetism;
}
