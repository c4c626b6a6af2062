/*
 * Fills one leaderboard row with a rank, a player name and a score that arrive already formatted
 * as strings. The highlight background is shown only when isLocalUser is true. Any child label or
 * sprite that isn't found is skipped.
 */
using UnityEngine;

public class LeaderBoardViewCell: FENRIREX.ListViewCell
{
    public void Show(string rank, string score,  string playerName, bool isLocalUser)
    {
        UILabel lblRank = FindChildWithName<UILabel>("lbl_ranking");
        if(lblRank != null){
            lblRank.text = rank;
        }

        UILabel lblName = FindChildWithName<UILabel>("lbl_playername");
        if(lblName != null){
            lblName.text = playerName;
        }

        UILabel lblScore = FindChildWithName<UILabel>("lbl_score");
        if(lblScore != null){
            lblScore.text = score;
        }

        UISprite bg = FindChildWithName<UISprite>("img_cell_player_bg");
        if(bg != null){
            bg.gameObject.SetActive(isLocalUser);
        }
    }
}
