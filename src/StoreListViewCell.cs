/*
 * Store list cell holding a part's title, type, icon and sale flag. Values set before Start are
 * kept in fields and pushed to the child widgets once Start finds them. After that, each setter
 * updates its widget directly.
 */
using UnityEngine;
using System;
using FENRIREX;

public class StoreListViewCell : ListViewCell {
	
	private string title  = "NO TITLE";
	private string partType = "NO TYPE";
	
	private UILabel labelTitle;
	private UILabel labelType;
	private UITexture textureIcon;
	private bool isSale;
	
	private Texture iconTexture;
	
	// Use this for initialization
	void Start () {
	
		// Children are looked up by name, so these names must match the cell prefab.
		labelTitle = this.FindChildWithName<UILabel>("lbl_cell_part_title");
		labelType = this.FindChildWithName<UILabel>("lbl_cell_part_type");
		textureIcon = this.FindChildWithName<UITexture>("tex_icon");
		
		labelTitle.text = title;
		labelType.text = partType;
		textureIcon.mainTexture = iconTexture;
		// The sale badge is optional; without it the flag is stored but nothing is shown.
		UISprite sprite = this.FindChildWithName<UISprite>("img_part_sale");
		if(sprite != null)
			sprite.gameObject.SetActive(isSale);
	}
	
	public string Title {
		get { return title; }
		set { 
			title = value;
			if(labelTitle != null)
				labelTitle.text = title;  
		}
	}
	
	public string Type {
		get { return partType; }
		set { 
			partType = value;
			if(labelType != null)
				labelType.text = partType;  
		}
	}
	
	public Texture Icon {
		get { return iconTexture; }
		set { 
			iconTexture = value;
			if(textureIcon != null)
				textureIcon.mainTexture = iconTexture;  
		}
	}
	
	public bool IsSale {
		get { return isSale; }
		set { 
			isSale = value;
			// Looked up on every set rather than cached, so this works before Start has run.
			UISprite sprite = this.FindChildWithName<UISprite>("img_part_sale");
			if(sprite != null)
				sprite.gameObject.SetActive(isSale);
		}
	}
}
