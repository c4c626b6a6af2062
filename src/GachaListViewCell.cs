/*
 * Shows one gacha pool entry as a list row: a title, a category label, a percentage and a rarity
 * text. Each setter stores its value and updates its label at once, skipping labels that aren't
 * found. Start replays the stored values so the defaults are displayed.
 */
using UnityEngine;

public class GachaListViewCell: FENRIREX.ListViewCell
{
    string title = "No Title";
    
    /// <summary>
    /// The default is None, which the Type setter has no case for, so the category label keeps its
    /// prefab text until a real category is assigned.
    /// </summary>
    GachaPool.Category type = GachaPool.Category.None;
    
    int percentage = 0;

    string rarity = "0-0";
	
	public string Title{
		get{
            return title;
        }
		set{
            title = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_cell_gacha_title");
			if ( lbl != null)
			{
            	lbl.text = title;
			}
        }
    }
	
	public GachaPool.Category Type{
		get{
            return type;
        }
        set{
            type = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_cell_gacha_type");
			if ( lbl != null)
			{
				// Only Bundle, Parts and Sets change the text; any other category leaves the label
				// as it was.
				switch (type) {
                        case GachaPool.Category.Bundle:
                            lbl.text = "Bundle";
                            break;
						
                        case GachaPool.Category.Parts:
                            lbl.text = "Part";
                            break;

                        case GachaPool.Category.Sets:
                            lbl.text = "Set";
                            break;
					}
			}
        }
    }
	
	public int Percentage{
        get{
            return percentage;
        }
        set{
            percentage = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_cell_new_item_percentage");
			if(lbl != null)
			{
            	// Appends a percent sign, so 25 is shown as "25%".
            	lbl.text = percentage + "%";
			}
        }
    }
	
	public string Rarity{
        get{
            return rarity;
        }
        set{
            rarity = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_cell_part_rarity");
			if(lbl != null)
			{
            	lbl.text = rarity;
			}
        }
    }

	// Use this for initialization
	void Start ()
	{
		Title = title;
		Type = type;
		Percentage = percentage;
		Rarity = rarity;
	}
}
