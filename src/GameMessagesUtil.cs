/*
 * Looks up message text by key in the game info's message list, returning an empty string when no
 * entry matches.
 */
using JsonFx.Json;


public class GameMessagesUtil {

	public static string GetMessages(string key)
	{
		MessagesInfoDTO dto = Singleton<GameParameters>.Instance.GameInfo.Messages.Find(
				(MessagesInfoDTO m) => m.Key == key);

		if(dto == null)
		{
			return string.Empty;
		}

		return dto.Messages;
	}
}
