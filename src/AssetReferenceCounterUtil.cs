/*
 * Counts references per asset name so they can all be released together later.
 */
using System.Collections.Generic;
using JsonFx.Json;

public class AssetReferenceCounterUtil
{
	private Dictionary<string,int> referenceNamesCounts = new Dictionary<string, int>();
		
	public void IncreaseReference(string name, int amount = 1)
	{
		if (referenceNamesCounts.ContainsKey (name)) 
		{
			referenceNamesCounts [name] += amount;
		} 
		else 
		{
			referenceNamesCounts.Add(name, amount);
		}
	}
	
	public void ReleaseAllCountedAssetReference()
	{
		foreach(var entry in referenceNamesCounts) 
		{
			// Releases once per counted reference: IncreaseReference("a") then
			// IncreaseReference("a", 3) gives 4 calls for "a"; a count of zero or less gives none.
			for (int i = 0; i < entry.Value; ++i) 
			{
				Singleton<AssetBundles>.Instance.ReleaseAssetReference(@entry.Key);
			}
		}
		// Emptied after releasing, so a second call releases nothing.
		referenceNamesCounts.Clear (); 
	}
}
