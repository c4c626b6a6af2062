/*
 * Shows one dance as a list row: a title, a genre, a background colour, a lock icon and one of
 * three affinity icons. Each setter stores its value and updates its child widgets at once. Start
 * replays every stored value so the defaults reach the widgets.
 */
using UnityEngine;

public class DanceListViewCell: FENRIREX.ListViewCell
{
    string title = "No title";
    
    string genre = "No Genre";
    
    /// <summary>
    /// This starts as null, so unless it is set, Start's replay falls to the default case and the
    /// icons keep their prefab state.
    /// </summary>
    string affinityType;
    
    /// <summary>
    /// The default is true, so the lock icon is shown until Locked is set to false.
    /// </summary>
    bool locked = true;
    
    Color color = Color.white;
	
	public string Title{
		get{
            return title;
        }
		set{
            title = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_cell_dance_title");
			if ( lbl != null)
			{
            	lbl.text = title;
			}
        }
    }
	
	public string Genre{
		get{
            return genre;
        }
        set{
            genre = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_cell_genre");
			if ( lbl != null)
			{
				lbl.text = genre;
			}
        }
    }
	
	public Color Color{
        get{
            return color;
        }
        set{
            color = value;
			
			UISprite sprite = FindChildWithName<UISprite>("img_cell_dance_bg");
			if(sprite != null)
			{
            	sprite.color = color;
			}
        }
    }
	
	public bool Locked{
        get{
            return locked;
        }
        set{
            locked = value;
			
			UISprite sprite = FindChildWithName<UISprite>("img_locked_icon_small");
			if(sprite != null)
			{
				sprite.gameObject.SetActive(locked);
			}
        }
    }
	
	public string AffinityType
	{
		get{ return affinityType; }
		set
		{
			affinityType = value;
			
			// These three lookups are not null-checked, so all three icon children must exist
			// whenever a known affinity is assigned.
			UISprite clubSprite = FindChildWithName<UISprite>("img_magnetism_icon_small_disco");
            UISprite popSprite = FindChildWithName<UISprite>("img_magnetism_icon_small_stage");
            UISprite streetSprite = FindChildWithName<UISprite>("img_magnetism_icon_small_street");
			
			// Each known affinity shows its own icon and hides the other two. A null or unknown
			// string reaches the default case and changes nothing.
			switch (affinityType) {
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

	// Use this for initialization
	void Start ()
	{
		// Replays the stored fields so any values set before Start, or the defaults, are pushed to
		// the widgets.
		Color = color;
		Title = title;
		Genre = genre;
		Locked = locked;
		AffinityType = affinityType;
	}
}
