using UnityEngine;
using System;
using System.Collections;

public class AssetBundleDownloader : MonoBehaviour {
	
	public bool WWWDisposed {get; private set;}
	
	private AssetBundleDownloader.DownloadAssetBundleComplete downloadAssetBundleCallback;
	
	public delegate void DownloadAssetBundleComplete(AssetBundleDTO assetBundleInfo, String error);
	
	private AssetBundles assetBundles;
	
	public float Progress {get; private set;}
	
	public AssetBundleDTO AssetBundleDTO {get; private set;}
	
	private WWW www;
	
	/// <summary>
	/// Each download gets its own GameObject and starts at once. The callback field is read only
	/// when the request finishes, so it must be attached before then.
	/// </summary>
	public static AssetBundleDownloader CreateAssetBundleDownloader(AssetBundles assetBundles, AssetBundleDTO assetBundleDTO, AssetBundleDownloader.DownloadAssetBundleComplete downloadAssetBundleCallback){
		
		GameObject go = new GameObject();
		go.name = "AssetBundleDownloader: " + assetBundleDTO.URL;
		AssetBundleDownloader abd =  go.AddComponent<AssetBundleDownloader>();
		abd.assetBundles = assetBundles;
		abd.AssetBundleDTO = assetBundleDTO;
		abd.DownloadAssetBundle();
		
		abd.downloadAssetBundleCallback += downloadAssetBundleCallback;
		
		return abd;
	}
	
	public void Cancel() {
		// If download is active, cancel it
		if (www != null && www.isDone == false) {
			// Set before Dispose so the coroutine exits without reading the disposed request or
			// calling back.
			WWWDisposed = true;
			www.Dispose();
		}
	}
	void DownloadAssetBundle(){
		
		// Survives scene loads until the finished or cancelled download destroys it.
		DontDestroyOnLoad(gameObject);
		StartCoroutine(DownloadAssetBundleRoutine());
	}
	
	IEnumerator DownloadAssetBundleRoutine(){
				
		// Mark WWWDisposed as false because we are starting a new download
		WWWDisposed = false;
		
		www = new WWW(AssetBundleDTO.URL);
				
		// Track download progress
		Progress = 0;
		// Polls once per frame until the request is done, fails or is cancelled.
		while(WWWDisposed == false && www.isDone == false && www.error == null){
			
			Progress = www.progress;
			
			yield return null;
		}
		// Just set the progress to 1 so that the progress controllers don't get an invalid value
		Progress = 1;
		
		// Just return if WWW request was cancelled.
		if (WWWDisposed)
		{
			Destroy(gameObject);
			yield break;
		}
		
		// Upon completion tell the AssetBundles about failure/success
		if(www.error == null){
			
			// On success AssetBundles gets the bundle and raw bytes. On failure both are null and
			// the error text is passed instead.
			assetBundles.OnRequestDidFinish(AssetBundleDTO, www.assetBundle, www.bytes, null, downloadAssetBundleCallback);
		}else{
			
			assetBundles.OnRequestDidFinish(AssetBundleDTO, null, null, www.error, downloadAssetBundleCallback);
		}
	
		// Bye bye
		Destroy(gameObject);
	}
}
