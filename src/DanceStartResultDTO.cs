/// <summary>
/// Carries whether a dance may start and a token for its result.
/// </summary>
public class DanceStartResultDTO
{
    public bool canStartDance;
    public string danceResultToken;
}
