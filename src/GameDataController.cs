/// <summary>
/// Legacy holder of the game data lookups.
/// </summary>
public class GameDataController : Singleton<GameDataController>
{
	public PartsDataController PartsDataControler = new PartsDataController();
}
