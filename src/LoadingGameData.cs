using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads what the game needs before the main menu: the game information, the splash pictures,
/// the asset server's bundle list, then checks the local bundles and downloads the missing ones
/// that the game information marks for the first download (the others, such as dances, are
/// downloaded when first played). Each step is reported through SetStateChange.
/// </summary>
public class LoadingGameData : MonoBehaviour
{
	public enum LoadingGameDataSate
	{
		RequestingGameInforamtion,
		RequestingAssetbundleInforamtion,
		CheckingAssetBundleData,
		DownloadingAssetBundles,
		Error
	}

	#region Events

	public event Action OnDownloadCompleteEvent;
	public event Action<float> DownloadProgress;
	public event Action<LoadingGameDataSate> SetStateChange;
	public event Action<bool> SlowConnection;

	#endregion

	#region Member vars

	private List<AssetBundleDTO> downloadQueue = new List<AssetBundleDTO>();
	private List<AssetBundleDownloader> activeDownloads = new List<AssetBundleDownloader>();
	private Dictionary<string, int> downloadAttempts = new Dictionary<string, int>();
	private int finishedBytes;
	private string downloadError;
	private bool isSlowConnection;
	private float progress;

	#endregion

	#region Methods

	public void StartDownload()
	{
		StartCoroutine(LoadGameDataRoutine(true));
	}

	/// <summary>
	/// The game information and the bundle list alone, as the first run's tutorial needs them; its
	/// bundles are checked and downloaded by the splash screen after the tutorial.
	/// </summary>
	public void LoadGameInformation()
	{
		StartCoroutine(LoadGameDataRoutine(false));
	}

	IEnumerator LoadGameDataRoutine(bool checkBundles)
	{
		Singleton<FlurryController>.Instance.LoadGameStart();

		// Game information
		ChangeState(LoadingGameDataSate.RequestingGameInforamtion);
		Singleton<FlurryController>.Instance.GameInfoStart();

		Result gameInfoResult = null;
		GameInfoDAL.GetGameInfo(delegate(Result result) { gameInfoResult = result; });
		while(gameInfoResult == null)
		{
			yield return null;
		}

		if(!gameInfoResult.Success)
		{
			LoadingFailed(gameInfoResult.ErrorInfo.Message);
			yield break;
		}

		Singleton<GameParameters>.Instance.GameInfo = gameInfoResult.GetData<GameInfoDTO>();
		Singleton<FlurryController>.Instance.GameInfoEnd();

		// Splash pictures; a failure keeps the pictures already known.
		Result splashResult = null;
		SplashPictureDAL.GetCurrentSplashPictureURIList(Screen.width, delegate(Result result) { splashResult = result; });
		while(splashResult == null)
		{
			yield return null;
		}

		if(splashResult.Success)
		{
			Singleton<GameParameters>.Instance.SplashScreensInfo = splashResult.GetData<List<SplashScreenDTO>>();
		}

		// Asset bundle information
		ChangeState(LoadingGameDataSate.RequestingAssetbundleInforamtion);
		Singleton<FlurryController>.Instance.AssetBundleInfoStart();

		Result assetBundleResult = null;
		GameInfoDAL.GetAssetBundleInfo(delegate(Result result) { assetBundleResult = result; });
		while(assetBundleResult == null)
		{
			yield return null;
		}

		if(!assetBundleResult.Success)
		{
			LoadingFailed(assetBundleResult.ErrorInfo.Message);
			yield break;
		}

		// An unchanged entry keeps the instance from an earlier load: AssetBundles keeps a bundle's
		// assets registered under the entry they were first loaded with.
		List<AssetBundleDTO> knownBundles = Singleton<GameParameters>.Instance.AssetBundlesList;
		List<AssetBundleDTO> assetBundlesList = assetBundleResult.GetData<List<AssetBundleDTO>>().ConvertAll(a => knownBundles.Find(k => k.BundleName == a.BundleName && k.MD5Hash == a.MD5Hash) ?? a);
		Singleton<GameParameters>.Instance.AssetBundlesList = assetBundlesList;
		Singleton<FlurryController>.Instance.AssetBundleInfoEnd();

		if(checkBundles)
		{
			yield return StartCoroutine(CheckAssetBundles(assetBundlesList));
			if(downloadError != null)
			{
				yield break;
			}
		}

		ReportProgress(1.0f);

		if(OnDownloadCompleteEvent != null)
		{
			OnDownloadCompleteEvent();
		}
	}

	IEnumerator CheckAssetBundles(List<AssetBundleDTO> assetBundlesList)
	{
		// Local bundles: a valid file is loaded, which registers its assets; a missing or damaged
		// one is downloaded when the game information marks it for the first download.
		ChangeState(LoadingGameDataSate.CheckingAssetBundleData);
		Singleton<FlurryController>.Instance.CheckBundleDataStart();
		Singleton<AssetBundles>.Instance.ClearOldCache();

		int checkedBundles = 0;
		foreach(AssetBundleDTO assetBundle in assetBundlesList)
		{
			Singleton<AssetBundles>.Instance.LoadAssetBundle(assetBundle, delegate(bool loaded, AssetBundleDTO assetBundleInfo)
			{
				checkedBundles++;
				if(!loaded && IsFirstDownload(assetBundleInfo))
				{
					downloadQueue.Add(assetBundleInfo);
				}
			});
		}
		while(checkedBundles < assetBundlesList.Count)
		{
			yield return null;
		}

		Singleton<FlurryController>.Instance.CheckBundleDataEnd();

		// Downloads
		if(downloadQueue.Count > 0)
		{
			ChangeState(LoadingGameDataSate.DownloadingAssetBundles);
			Singleton<FlurryController>.Instance.BundleDownloaderStart();

			yield return StartCoroutine(DownloadAssetBundles());

			if(downloadError != null)
			{
				LoadingFailed(downloadError);
				yield break;
			}

			Singleton<FlurryController>.Instance.BundleDownloaderEnd();
		}
	}

	/// <summary>
	/// Runs up to NumberMultiDownloads downloads at once; a bundle that fails or whose MD5 does not
	/// match is queued again, up to NumberOfDownloadRetries more times. Progress and speed are
	/// measured in bytes from the bundles' file sizes, and the speed is checked once a second
	/// against SlowConnectionTressHold.
	/// </summary>
	IEnumerator DownloadAssetBundles()
	{
		int totalBytes = 0;
		foreach(AssetBundleDTO assetBundle in downloadQueue)
		{
			totalBytes += BundleBytes(assetBundle);
		}

		float speedCheckTime = Time.time;
		int speedCheckBytes = 0;

		while((downloadQueue.Count > 0 || activeDownloads.Count > 0) && downloadError == null)
		{
			while(downloadQueue.Count > 0 && activeDownloads.Count < GameConstants.NumberMultiDownloads)
			{
				AssetBundleDTO assetBundle = downloadQueue[0];
				downloadQueue.RemoveAt(0);

				AssetBundleDownloader downloader = Singleton<AssetBundles>.Instance.DownloadAssetBundle(assetBundle, OnAssetBundleDownloaded);
				if(downloader != null)
				{
					activeDownloads.Add(downloader);
				}
			}

			// A downloader destroyed without calling back counts as a failed try.
			foreach(AssetBundleDownloader finished in activeDownloads.FindAll(d => d == null))
			{
				OnAssetBundleDownloaded(finished.AssetBundleDTO, "invalid_asset_bundle");
			}

			int downloadedBytes = finishedBytes;
			foreach(AssetBundleDownloader downloader in activeDownloads)
			{
				downloadedBytes += Mathf.FloorToInt(downloader.Progress * BundleBytes(downloader.AssetBundleDTO));
			}

			ReportProgress((float)downloadedBytes / totalBytes);

			if(Time.time - speedCheckTime >= 1.0f)
			{
				float bytesPerSecond = (downloadedBytes - speedCheckBytes) / (Time.time - speedCheckTime);
				bool isSlow = bytesPerSecond < GameConstants.SlowConnectionTressHold;
				if(isSlow != isSlowConnection)
				{
					isSlowConnection = isSlow;
					if(SlowConnection != null)
					{
						SlowConnection(isSlow);
					}
				}

				speedCheckTime = Time.time;
				speedCheckBytes = downloadedBytes;
			}

			yield return null;
		}
	}

	void OnAssetBundleDownloaded(AssetBundleDTO assetBundleInfo, string error)
	{
		activeDownloads.RemoveAll(d => d.AssetBundleDTO == assetBundleInfo);

		// AssetBundles registers a bundle only when its file was written and its MD5 matched.
		if(Singleton<AssetBundles>.Instance.IsAssetBundleLoaded(assetBundleInfo.Name))
		{
			finishedBytes += BundleBytes(assetBundleInfo);
			return;
		}

		int attempts = 1;
		if(downloadAttempts.ContainsKey(assetBundleInfo.Name))
		{
			attempts = downloadAttempts[assetBundleInfo.Name] + 1;
		}
		downloadAttempts[assetBundleInfo.Name] = attempts;

		if(attempts <= GameConstants.NumberOfDownloadRetries)
		{
			downloadQueue.Add(assetBundleInfo);
		}
		else
		{
			downloadError = error ?? "md5_mismatch: " + assetBundleInfo.Name;
		}
	}

	bool IsFirstDownload(AssetBundleDTO assetBundleInfo)
	{
		return Singleton<GameParameters>.Instance.GameInfo.AssetBundles.Exists(a => a.Name == assetBundleInfo.Name && a.FirstDownload);
	}

	/// <summary>
	/// A bundle without a file size counts as one byte, so the progress still moves.
	/// </summary>
	int BundleBytes(AssetBundleDTO assetBundleInfo)
	{
		return Mathf.Max(assetBundleInfo.Filesize, 1);
	}

	/// <summary>
	/// The progress is reported again after each state change, so the new state's text shows at once.
	/// </summary>
	void ChangeState(LoadingGameDataSate state)
	{
		if(SetStateChange != null)
		{
			SetStateChange(state);
		}
		ReportProgress(progress);
	}

	void ReportProgress(float newProgress)
	{
		progress = newProgress;
		if(DownloadProgress != null)
		{
			DownloadProgress(progress);
		}
	}

	void LoadingFailed(string error)
	{
		ChangeState(LoadingGameDataSate.Error);
		Singleton<FlurryController>.Instance.LoadingDataFailed(error);
		Debug.LogError("Loading game data failed: " + error);
	}

	#endregion
}
