using UnityEngine;

/// <summary>
/// A button image with a selected state: the button's sprite shows selectedSpriteName while
/// selected and normalSpriteName otherwise (a name left empty keeps the sprite as it is).
/// </summary>
public class SelectableImageButton : MonoBehaviour
{
	public string normalSpriteName;
	public string selectedSpriteName;

	private bool isSelected = false;

	public bool IsSelected
	{
		get
		{
			return isSelected;
		}
		set
		{
			isSelected = value;
			UISprite sprite = GetComponent<UISprite>();
			string spriteName = isSelected ? selectedSpriteName : normalSpriteName;
			if(sprite != null && !string.IsNullOrEmpty(spriteName))
			{
				sprite.spriteName = spriteName;
			}
		}
	}
}
