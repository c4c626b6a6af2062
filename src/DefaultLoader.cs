/*
 * In Awake, picks the table entry whose aspect ratio is nearest the screen's and loads that
 * texture into the UITexture on the same object. The texture is unloaded again in OnDestroy.
 * backgroundEnabled gates both steps.
 */
using UnityEngine;
using System.Collections.Generic;

//
// Init background depending on the current device ratio and load it
//
public class DefaultLoader : MonoBehaviour
{
    private Texture texture;
    public bool backgroundEnabled = true;
	
    void Awake()
    {
        if (!backgroundEnabled) return;

        // init backgrounds with the available screens ratios
        Dictionary<float, string> bgs = new Dictionary<float, string>();
        bgs.Add( 1.5f,       "Iconography/default/default_960x640" );      // ratio = 1.5000
        bgs.Add( 1.775f,     "Iconography/default/default_1136x640" );     // ratio = 1.7750
        // Dictionary.Add throws on a duplicate key, so any ratio added here must differ from the
        // existing keys, including the two close 16:9 values.
        bgs.Add( 1.77777778f,"Iconography/default/default_1280x720" );     // ratio = 1.7778
        bgs.Add( 1.3333334f, "Iconography/default/default_2048x1536" );     // ratio = 1.3333

        // check current device ratio
        float ratio = (float)Screen.width/(float)Screen.height;
        // The first key seeds the best match, and a later key replaces it only when strictly
        // closer, so a tie keeps the key seen first. For example, 2436x1125 gives about 2.165,
        // which is 0.388 from 1.7778 and 0.390 from 1.775, so the 1280x720 image is chosen.
        float bestRatio = -1.0f;
        foreach( float availableRatio in bgs.Keys )
        {
            if( bestRatio < 0.0f )
            {
                bestRatio = availableRatio;
                continue;
            }

            float currentDiff = Mathf.Abs( ratio - bestRatio );
            float checkingRatioDiff = Mathf.Abs( ratio - availableRatio );
            if( checkingRatioDiff < currentDiff )
            {
                bestRatio = availableRatio;
            }
        }

        // The object must carry a UITexture, otherwise the assignment below fails with a null
        // reference.
        UITexture myTexture = GetComponent<UITexture>();
        string pathToLoad = bgs[bestRatio];

        texture = (Texture) Resources.Load( pathToLoad, typeof(Texture) );
        myTexture.mainTexture = texture;
    }

    void OnDestroy()
    {
        if (!backgroundEnabled) return;

        Resources.UnloadAsset( texture );
    }
}
