using UnityEngine;

public class GameConstants : Singleton<MonoBehaviour> {
	/// <summary>
	/// This value selects the server URL, the Ixdalor environment and the Ixdalor keys below, so
	/// changing it switches all of them together.
	/// </summary>
	public static GameServer CurrentGameServer
	{
		get 
		{
			return GameServer.Live;
		}
	}
	
	public static string ServerURL {
		get 
		{
			switch (CurrentGameServer)
			{
			#pragma warning disable 162
			case GameServer.Develop:
				return "http://develop.example";
			case GameServer.MacTim:
				return "http://192.168.178.68";
			case GameServer.Staging:
				return "http://stage.example";
			case GameServer.Live:
				return "http://live.example";
			}
			#pragma warning restore 162
	
			// default
			return "http://develop.example";

		}
	}

	public static int SoundFXDefault 
	{
		get 
		{ 
			return 1;
		}
	}

    public static float DefaultAudioCalibration
    {
        get 
        { 
            // On Android the default calibration equals the "good" hit window, 0.2 seconds; on
            // other platforms it is 0.
            if(Application.platform == RuntimePlatform.Android)
                return ButtonHitWindowGood;
            else
                return 0.0f; 
        }
    }
	
	public const string GameVersionString = "1.0.7";

	public const string Flurry_iOS = "FLURRY_IOS_API_KEY";
	public const string Flurry_Android = "FLURRY_ANDROID_API_KEY";

	public const string Crittercism_iOS = "CRITTERCISM_IOS_APP_ID";
	public const string Crittercism_Android = "CRITTERCISM_ANDROID_APP_ID";

	public const string AndroidStoreURL = "market://details?id=ANDROID_PACKAGE_ID";
	public const string iOSStoreURL = "https://itunes.apple.com/app/idAPP_STORE_ID?mt=8";
		
	public static string AssetServerURL {
		get {
			// default
				return "http://asset.example/";
		}
	}
	
	/// The game servers
	public enum GameServer {
		Develop,
		Staging,
		Live,
		MacTim
	}

	
	public static Ixdalor.ServerEnvironment ServerEnvironment
	{
		get
		{
			switch (CurrentGameServer)
			{
			#pragma warning disable 162
			// Every non-live server uses the Ixdalor sandbox environment.
			case GameServer.Develop:
			case GameServer.Staging:
			case GameServer.MacTim:
					return Ixdalor.ServerEnvironment.Sandbox;
			case GameServer.Live:
					return Ixdalor.ServerEnvironment.Production;

			}
			#pragma warning restore 162
		
			return Ixdalor.ServerEnvironment.Sandbox;
		}
	}
	
	#region Ixdalor Setting keys and secrets.
	/// <summary>
	/// The live server uses the live key; every other server uses the sandbox key. The secret
	/// properties follow the same rule.
	/// </summary>
	public static string Ixdalor_iOS_Key
	{
		get
		{
			if(CurrentGameServer == GameServer.Live)
			{
				return "IXDALOR_IOS_KEY_LIVE";		
			}
			else
			{
				return "IXDALOR_IOS_KEY_SANDBOX";
			}
		}
	}
	
	public static string Ixdalor_iOS_Secret
	{
		get
		{
			
			if(CurrentGameServer == GameServer.Live)
			{
				return "IXDALOR_IOS_SECRET_LIVE";
			}
			else
			{
				return "IXDALOR_IOS_SECRET_SANDBOX";
			}
		}
	}
	
	public static string Ixdalor_Android_Key
	{
		get
		{
			if(CurrentGameServer == GameServer.Live)
			{
				return "IXDALOR_ANDROID_KEY_LIVE";		
			}
			else
			{
				return "IXDALOR_ANDROID_KEY_SANDBOX";
			}
		}
	}
	
	public static string Ixdalor_Android_Secret
	{
		get
		{
			
			if(CurrentGameServer == GameServer.Live)
			{
				return "IXDALOR_ANDROID_SECRET_LIVE";
			}
			else
			{
				return "IXDALOR_ANDROID_SECRET_SANDBOX";
			}
		}
	}
	#endregion
	
	/// <summary>
	/// {0} is filled with the download percentage, for example "DOWNLOADING ASSETS... 42%".
	/// </summary>
	public static readonly string[] AssetBundleDownloadMessages = new string[]{"DOWNLOADING ASSETS... {0}%"};
	/// <summary>
	/// The tutorial variant adds two more entries after the percentage message.
	/// </summary>
	public static readonly string[] AssetBundleDownloadTutorialMessages = new string[]{"DOWNLOADING ASSETS... {0}%", "Ordering Tutorial Completion Prize",  "Shipping Prize from Robot Factory"};
	
	public const string GetGameInfoMessages = "Getting game information.";
	public const string GetAssetBundleInfoMessages = "Getting asset bundles information.";
	public const string CheckingAssetBundleMessages = "Checking local asset data.";
	public const string AssetBundleDownloadSlowConnectionMessages = "SLOW CONNECTION, please wait...";

	public const int NumberMultiDownloads = 5;
	public const int NumberOfDownloadRetries = 3;
	/// <summary>
	/// 262144 bytes/sec is 256 KiB/s.
	/// </summary>
	public const int SlowConnectionTressHold = 262144; // in B/sec

	//! The score people get for pressing a button.
	public const int ScoreButton = 1000;
	
	public const int CircuitBoardDuration = 208;
	
	//! The amount of time it takes for a button to fade in.
	public const int ButtonFadeInTime = 16;
	//! The amount of time it takes from a button spawn that it is at the target position.
	public const int ButtonLeadInTime = 24;
	//! The time window in seconds to hit a button for a perfect.
	public const float ButtonHitWindowPerfect = 0.1f;
	//! The time window in seconds to hit a button for a good.
	public const float ButtonHitWindowGood = 0.2f;
	//! The time window in seconds to hit a button for a bad.
	public const float ButtonHitWindowBad = 0.4f;
	//! The amount of segments the hit indicator will have
	public const int ButtonHitIndicatorSegments = 64;
	//! The thickness of the hit indicator arc.
	public const float ButtonHitIndicatorWidth = 2.0f;
	//! The beginning diameter of the hit indicator.
	public const float ButtonHitIndicatorSizeStart = 172;
	//! The end diameter of the hit indicator.
	public const float ButtonHitIndicatorSizeEnd = 69;
	//! The distance in pixels, which if travelled gets evaluated as a swipe gesture.
	public const int ButtonSwipeDistanceThreshold = 50;
	//! The necessary normalized unit vector length, when comparing the actual drag direction.
	public const float ButtonSwipeDirectionThreshold = 0.8f;
	//! The distance, which must be travelled for a gesture to be evaluated as a slide.
	public const float ButtonSlideDistanceThreshold = 200.0f;
	//! The size of each individual segment of a sliding gesture
	public const float ButtonSlideLineSize = 0.1f;

	public const int FreestyleBeatsHitWindow = 7;
	public const float FreestyleHitWindowGood = 0.8f;

	public const string facebookAppRequestMessage = "Come play this great game!";
	public const string facebookFriendInvited = "Friend was invited to join Robot Dance Party";
	public const string facebookFriendInviteFailed = "Unable to invite facebook friend.";

    public const string HelpURL = "http://files.example/Help/";
    public const string FacebookFanPageURL = "https://fanpage.example/";
    public const string FacebookFanPageProfile = "fb://profile/FACEBOOK_PAGE_ID";
    
    public const float SplashScreenRotationTime = 5.0f;

	public const string iOSRateAppURL = "itms-apps://itunes.apple.com/app/idAPP_STORE_ID";

	/// <summary>
	/// Each call returns a newly decoded array, so callers can modify it without affecting other
	/// callers. The key decodes to 32 bytes and the IV to 16.
	/// </summary>
	public static byte[] GameInfoKey {
		get {
			return System.Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=");
		}
	}
	
	public static byte[] GameInfoIV {
		get {
			return System.Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAA==");
		}
	}

	public static string FacebookLoginKey {
		get {
			return "FACEBOOK_LOGIN_KEY";
		}
	}
    
	public class AchievementIDs
	{
		public const string Assembled = "CgkI7qbqyJ8eEAIQAA";
		public const string TutorialCompleted = "CgkI7qbqyJ8eEAIQAQ";
		public const string Circuitboard = "CgkI7qbqyJ8eEAIQAg";
		public const string MaxFreestyleChain = "CgkI7qbqyJ8eEAIQAw";
		public const string Album1 = "CgkI7qbqyJ8eEAIQBA";
		public const string Album2 = "CgkI7qbqyJ8eEAIQBQ";
		public const string Album3 = "CgkI7qbqyJ8eEAIQBg";
		public const string Repair = "CgkI7qbqyJ8eEAIQBw";
		public const string Evolve = "CgkI7qbqyJ8eEAIQCA";
		public const string OneBattle = "CgkI7qbqyJ8eEAIQCQ";
		public const string ThreeBattlesInARow = "CgkI7qbqyJ8eEAIQCg";
		public const string TenBattles = "CgkI7qbqyJ8eEAIQCw";
		public const string FiftyBattles = "CgkI7qbqyJ8eEAIQDA";
		public const string HundredBattles = "CgkI7qbqyJ8eEAIQDQ";
		public const string FullyMagnetized = "CgkI7qbqyJ8eEAIQDg";
		public const string Perfect = "CgkI7qbqyJ8eEAIQDw";
		public const string TenBustedParts = "CgkI7qbqyJ8eEAIQEA";
		public const string FiftyBustedParts = "CgkI7qbqyJ8eEAIQEQ";
		public const string TenSongs = "CgkI7qbqyJ8eEAIQEg";
		public const string FiftySongs = "CgkI7qbqyJ8eEAIQEw";
		public const string HundredSongs = "CgkI7qbqyJ8eEAIQFA";
		public const string FiveHundredSongs = "CgkI7qbqyJ8eEAIQFQ";
		public const string LostByHundredPoints = "CgkI7qbqyJ8eEAIQFg";
		public const string SeventhConsecutive = "CgkI7qbqyJ8eEAIQGA";
		public const string ThirtyMilestone = "CgkI7qbqyJ8eEAIQGQ";
		public const string Credits = "CgkI7qbqyJ8eEAIQGg";
	}
}
