/*
 * Serializable friend score data: one friend's ids, name, level and per-song high scores. A
 * wrapper list of these is what LeaderBoardDAL serializes for its fake friend scores.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FriendScoreDTO {
    public FriendScoreDTO() {
    }

    public string FriendId { get; set; }

    public string FacebookID { get; set; }

    public string Name { get; set; }

    public int Level { get; set; }

    public List<DanceHighScores> DanceScoresList { get; set; }
}



[Serializable]
public class FriendScoreListDTO {
    public FriendScoreListDTO() {
    }

    public List<FriendScoreDTO> friendScoreDTOs { get; set; }
}
