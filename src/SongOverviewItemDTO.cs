/*
 * Serializable top entry for one song and difficulty: user id, user name and score.
 */
using System;

[Serializable]
public class SongOverviewItemDTO {
    public int SongId;

    public int Difficulty;

    public string UserId;

    public string UserName;

    public int Score;
}
