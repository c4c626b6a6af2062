/*
 * Holds a bundle's name, build target and its object name and ID lists, parsed by JsonUtil from a
 * TextAsset's JSON text.
 */
using UnityEngine;

public class AssetBundleMetaData {
	
	public string Name { get; set; }
	public string BuildTarget { get; set; }
	public string[] ObjectsList { get; set; }
	public int[] ObjectsIDList { get; set; }
	
	public static AssetBundleMetaData ConvertTextAsset(TextAsset textAsset){
		
		return JsonUtil.FromJson<AssetBundleMetaData>(textAsset.text);
	}
}
