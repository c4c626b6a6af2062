/*
 * Shows a loading spinner, releases every asset bundle, unused asset and collectible object, then
 * starts loading the MainMenu scene asynchronously. There are one-second pauses before and after
 * the cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuLoadingScene : MonoBehaviour {

	// Use this for initialization
	System.Collections.IEnumerator Start ()
	{
		SpinnerPopupViewController spinner = SpinnerPopupViewController.CreateSpinner();
		spinner.Show("LOADING");
		
		yield return new WaitForSeconds(1f);
		
		Singleton<AssetBundles>.Instance.UnloadAllAssetBundle(null);

		// Yielding the returned operation waits until unloading ends before the garbage collection
		// runs.
		yield return Resources.UnloadUnusedAssets();
		
		System.GC.Collect();
		
		yield return new WaitForSeconds(1f);
		
		Application.LoadLevelAsync("MainMenu");
	}
}
