// Stand-in for NGUI's UISprite, UITexture, UIAtlas and UISpriteData: names and textures are kept, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteData
{
    public string name;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
    public UIAtlas atlas;

    // The atlas entry named by spriteName, null when the atlas lacks it.
    public UISpriteData GetAtlasSprite()
    {
        if (atlas == null) return null;
        return atlas.spriteList.Find(s => s.name == spriteName);
    }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}
