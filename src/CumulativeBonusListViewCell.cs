/*
 * Shows one cumulative-login milestone reward: a login-count label, an amount, a rarity star and
 * value, a next badge, a milestone texture and an active or inactive tint. Each setter stores its
 * value and updates its child widget at once, skipping widgets that aren't found. Start replays
 * every stored value so the defaults reach the widgets. IsActive tints both the background and the
 * milestone texture.
 */
using UnityEngine;

public class CumulativeBonusListViewCell: FENRIREX.ListViewCell
{
	string loginAmount = "10 LOGINS";
	int genericAmount = 0;
	bool rarityEnabled = false;
	int rarityValue = 0;
	bool nextEnabled = false;
	bool isActive = false;
	
	Texture iconTexture;
	
	Color inactiveBackgroundColor = new Color(109.0f / 255.0f,109.0f / 255.0f,109.0f / 255.0f );
	/// <summary>
	/// The active background is purple: (176, 68, 255)/255. The inactive background is the same
	/// grey as in the consecutive cell.
	/// </summary>
	Color activeBackgroundColor = new Color(176.0f / 255.0f, 68.0f / 255.0f,1.0f);
	
	Color inactiveIconColor = new Color( 162.0f / 255.0f, 162.0f / 255.0f, 162.0f / 255.0f );
	Color activeIconColor = Color.white;
	
	public string LoginAmount
	{
		get { return loginAmount; }
		set
		{
			loginAmount = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_login_amount");
			if ( lbl != null)
			{
				lbl.text = loginAmount;
			}
		}
	}
	
	public bool RarityEnabled
	{
		get { return rarityEnabled; }
		set
		{
			rarityEnabled = value;
			
			UISprite sprite = FindChildWithName<UISprite>("img_rarity_star");
			if ( sprite != null)
			{
				sprite.gameObject.SetActive(rarityEnabled);
			}
			
			// The rarity label's visibility follows the star, while its text comes only from
			// RarityValue.
			UILabel lbl = FindChildWithName<UILabel>("lbl_rarity");
			if ( lbl != null)
			{
				lbl.gameObject.SetActive(rarityEnabled);
			}
		}
	}
	
	public int RarityValue
	{
		get { return rarityValue; }
		set
		{
			rarityValue = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_rarity");
			if ( lbl != null)
			{
				lbl.text = rarityValue.ToString();
			}
		}
	}
	
	public bool NextEnabled
	{
		get { return nextEnabled; }
		set
		{
			nextEnabled = value;
			
			UISprite sprite = FindChildWithName<UISprite>("img_milestone_next_badge");
			if ( sprite != null)
			{
				sprite.gameObject.SetActive(nextEnabled);
			}
		}
	}
	
	public int GenericAmount
	{
		get { return genericAmount; }
		set
		{
			genericAmount = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_amount");
			if ( lbl != null)
			{
				// A zero amount hides the label, and the hidden label keeps whatever text it had
				// before.
				if(genericAmount != 0)
				{
					lbl.text = genericAmount.ToString();
					lbl.gameObject.SetActive(true);
				}
				else
				{
					lbl.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public bool IsActive
	{
		get { return isActive; }
		set
		{
			isActive = value;
			
			UISprite sprite = FindChildWithName<UISprite>("img_bonus_bg");
			if ( sprite != null)
			{
				sprite.color = isActive ? activeBackgroundColor : inactiveBackgroundColor;
			}
			
			UITexture tex = FindChildWithName<UITexture>("tex_milestone_img");
			if ( tex != null)
			{
				// A grey tint dims the milestone texture when inactive, and white leaves it at
				// full colour.
				tex.color = isActive ? activeIconColor : inactiveIconColor;
			}
		}
	}
	
	public Texture IconTexture
	{
		get { return iconTexture; }
		set
		{
			iconTexture = value;
			
			UITexture tex = FindChildWithName<UITexture>("tex_milestone_img");
			if ( tex != null)
			{
				tex.mainTexture = iconTexture;
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		LoginAmount = loginAmount;
		RarityEnabled = rarityEnabled;
		RarityValue = rarityValue;
		NextEnabled = nextEnabled;
		IsActive = isActive;
		// IsActive and IconTexture both touch the milestone texture, but one sets its colour and
		// the other its image, so their order doesn't matter.
		IconTexture = iconTexture;
		GenericAmount = genericAmount;
	}

	public void PlayBorderPartical()
	{
		// Plays the particle system on the direct child "ResultBorder" only when that child and
		// its particle system exist.
		Transform t = transform.FindChild("ResultBorder");
		if(t != null && t.particleSystem != null)
		{
			t.particleSystem.Play();
		}
	}
}
