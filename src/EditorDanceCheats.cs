/// <summary>
/// Every property returns false, zero or null, so each cheat stays off and each fake-data getter
/// yields null.
/// </summary>
public class EditorDanceCheats
{
	public static bool UseSecondUser
	{
		get { return false; }
	}
	
	public static bool UseDanceStartTimeCheat
	{
		get { return false; }
	}
	
	public static bool UseFriendScoresCheat
	{	
		get { return false; }	
	}
	
	public static float DanceStartTime
	{
		get { return 0.0f ;}
	}
	
	public static int DanceScore
	{
		get { return 0; }
	}
	
	public static bool UseBattleStageCheate
	{
		get { return false; }
	}
	
	public static BattleDTO GetBattleStage()
	{
		return null;
	}
	
	public static ReplayDTO FakeReplay(string id)
	{
		return null;
	}
	
	public static BattleSumbitResultDTO GetFackeBattleResult()
	{
		return null;
	}
}
