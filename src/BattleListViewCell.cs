/*
 * Displays one battle as a list row: the opponent name, an info text, a background tint taken from
 * the BattleDTO, and one of three affinity icons. The icon is chosen by finding the battle's dance
 * in the game's dance list. Start fetches the widgets once and caches them, and assigning Battle
 * redraws the row at once. Start also redraws, so a battle assigned before the widgets are found
 * is still shown.
 */
using UnityEngine;

public class BattleListViewCell:FENRIREX.ListViewCell{

    private UISprite spriteBackground;

    private UILabel labelNames;

    private UILabel labelState;

    private UISprite clubSprite;

    private UISprite popSprite;

    private UISprite streetSprite;

    private BattleDTO battle;

    public BattleDTO Battle{
        get{
            return battle;
        }
        // If this runs before Start, the widgets are still null and the redraw does nothing, and
        // Start's own call fills the row in later.
        set{
            battle = value;
            SetLabelsAndImages();
        }
    }

    void Start()
    {

        spriteBackground = FindChildWithName<UISprite>("img_cell_battle_bg");

        labelNames = FindChildWithName<UILabel>("lbl_cell_battle_title");

        labelState = FindChildWithName<UILabel>("lbl_cell_typ");

        clubSprite = FindChildWithName<UISprite>("img_magnetism_icon_small_disco");

        popSprite = FindChildWithName<UISprite>("img_magnetism_icon_small_stage");

        streetSprite = FindChildWithName<UISprite>("img_magnetism_icon_small_street");

        SetLabelsAndImages();

    }

    private void SetLabelsAndImages(){

        // Only the label and background widgets are checked here; the three icon sprites are used
        // later without a check.
        if (battle == null || labelNames == null || labelState == null || spriteBackground == null) {
            return;
        }

        labelNames.text = battle.GetOpponentName();

        labelState.text = battle.GetBattleInfo();

        spriteBackground.color = battle.GetBattleStateColor();

        GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;

        // IDs are compared as strings, so an ID of 7 matches a DanceID of "7". Find returns null
        // when nothing matches, and then the icons keep their current state.
        DanceInfoDTO danceInfoDTO = gameInfo.Dances.Find(d => d.ID.ToString() == battle.DanceID);

        if(danceInfoDTO != null){

            // Each known affinity hides the other two icons and shows its own. Any other string
            // leaves all three icons as they were.
            switch (danceInfoDTO.AffinityType) {
                case "Club":
                    popSprite.gameObject.SetActive(false);
                    streetSprite.gameObject.SetActive(false);
                    clubSprite.gameObject.SetActive(true);
                    break;
                
                case "Pop":
                    clubSprite.gameObject.SetActive(false);
                    streetSprite.gameObject.SetActive(false);
                    popSprite.gameObject.SetActive(true);
                    break;

                case "Street":
                    clubSprite.gameObject.SetActive(false);
                    popSprite.gameObject.SetActive(false);
                    streetSprite.gameObject.SetActive(true);
                    break;

                default:
                    break;
            }
        }
    }

    
}
