/*
 * Shows one day of a consecutive-login reward: a day label, an amount, a rarity star and value, a
 * next badge, a milestone texture and an active or inactive tint. Each setter stores its value and
 * pushes it to the matching child widget at once, skipping widgets that aren't found. Start
 * replays every stored value, so the defaults or values set earlier reach the widgets.
 * NutsAndBoltsEnabled and IsActive share the daily-reward icon, which is shown only when both are
 * false.
 */
using UnityEngine;


public class ConsecutiveBonusListViewCell: FENRIREX.ListViewCell
{
	string dayAmount = "1 DAY";
	int genericAmount = 0;
	
	bool nutsAndBoltsEnabled = true;
	bool rarityEnabled = false;
	int rarityValue = 0;
	bool nextEnabled = false;
	bool isActive = false;
	
	Texture iconTexture;
	
	/// <summary>
	/// The inactive background is grey at 109/255, about 0.43 per channel. The active background is
	/// cyan: (0, about 0.96, 1).
	/// </summary>
	Color inactiveBackgroundColor = new Color(109.0f / 255.0f,109.0f / 255.0f,109.0f / 255.0f );
	Color activeBackgroundColor = new Color(0.0f,244.0f / 255.0f,1.0f);
	
	/// <summary>
	/// The nuts-and-bolts icon is dimmed to 162/255 grey, about 0.64, when the cell is inactive.
	/// </summary>
	Color inactiveIconColor = new Color( 162.0f / 255.0f, 162.0f / 255.0f, 162.0f / 255.0f );
	Color activeIconColor = Color.white;
	
	public string DayAmount
	{
		get { return dayAmount; }
		set
		{
			dayAmount = value;
			
			UILabel lbl = FindChildWithName<UILabel>("lbl_day_amount");
			if ( lbl != null)
			{
				lbl.text = dayAmount;
			}
		}
	}
	
	public bool NutsAndBoltsEnabled
	{
		get { return nutsAndBoltsEnabled; }
		set
		{
			nutsAndBoltsEnabled = value;
			
			UISprite sprite = FindChildWithName<UISprite>("img_nuts_and_bolts_icon");
			if ( sprite != null)
			{
				sprite.gameObject.SetActive(nutsAndBoltsEnabled);
			}

			sprite = FindChildWithName<UISprite>("img_daily_reward_icon");
			if ( sprite != null)
			{
				// The other flag is read from its stored field, so the result doesn't depend on
				// which setter runs last. With both flags false, the daily icon shows.
				sprite.gameObject.SetActive(isActive == false && nutsAndBoltsEnabled == false);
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
				// A zero amount hides the label instead of showing "0", and the hidden label keeps
				// its old text.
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
			
			// The rarity label follows the star's visibility, while its text is set only by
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
			
			sprite = FindChildWithName<UISprite>("img_nuts_and_bolts_icon");
			if ( sprite != null)
			{
				// In this cell, being active tints the nuts-and-bolts icon, and the milestone
				// texture keeps its colour.
				sprite.color = isActive ? activeIconColor : inactiveIconColor;
			}
			
			sprite = FindChildWithName<UISprite>("img_daily_reward_icon");
			if ( sprite != null)
			{
				sprite.gameObject.SetActive(isActive == false && nutsAndBoltsEnabled == false);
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
	void Start()
	{
		// Replays each field through its setter. NutsAndBoltsEnabled and IsActive both recompute
		// the daily-reward icon from the same two fields, so the order gives the same result.
		DayAmount = dayAmount;
		NutsAndBoltsEnabled = nutsAndBoltsEnabled;
		GenericAmount = genericAmount;
		RarityEnabled = rarityEnabled;
		RarityValue = rarityValue;
		NextEnabled = nextEnabled;
		IsActive = isActive;
		IconTexture = iconTexture;
	}

	public void PlayBorderPartical()
	{
		// FindChild looks only at direct children named "ResultBorder". If that child or its
		// particle system is missing, nothing happens.
		Transform t = transform.FindChild("ResultBorder");
		if(t != null && t.particleSystem != null)
		{
			t.particleSystem.Play();
		}
	}
}
