using UnityEngine;

/// <summary>
/// One friend in the opponent carousel: name, win-loss record and picture. Values set before Start
/// are cached and applied once the children are looked up.
/// </summary>
public class OpponentListViewCell : FENRIREX.ListViewCell
{
    private string opponentName = string.Empty;
    private string history = "00-00";
    private Texture icon;

    private UILabel labelName;
    private UILabel labelHistory;
    private UITexture textureIcon;

    void Start()
    {
        labelName = FindChildWithName<UILabel>("lbl_cell_opponent_name");
        labelHistory = FindChildWithName<UILabel>("lbl_cell_battle_history");
        textureIcon = FindChildWithName<UITexture>("tex_cell_thumbnail");

        Name = opponentName;
        History = history;
        Icon = icon;
    }

    public string Name
    {
        set
        {
            opponentName = value;
            if (labelName != null)
                labelName.text = opponentName;
        }
    }

    public string History
    {
        set
        {
            history = value;
            if (labelHistory != null)
                labelHistory.text = history;
        }
    }

    public Texture Icon
    {
        set
        {
            icon = value;
            if (textureIcon != null)
                textureIcon.mainTexture = icon;
        }
    }
}
