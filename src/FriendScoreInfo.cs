/*
 * Data holders for a per-song, per-difficulty list of friend scores, each entry flagging whether
 * it belongs to the local user.
 */
using System.Collections.Generic;

public class FriendScoreEntry
{
	public string UserId;
	public string UserName;
	public int Level;
	public int Score;
	public bool IsLocalUser;	
}

public class FriendScoreListEntry
{
	public int SongId;
	public int Difficulty;
	public List<FriendScoreEntry> Entries;
}
