using UnityEngine;

/// <summary>
/// Root of the login scene. Logs the player in through Ixdalor, keeps the login token and the user
/// id, fetches the user and loads the splash screen, or the first run's tutorial. When opened by
/// OpenLoginAndShowMessage it first shows why the player was sent back here.
/// </summary>
public class LoginScene : MonoBehaviour
{
	public enum LoginErrorType
	{
		None,
		UnknownError,
		AuthenticationExpired,
		Maintenance,
		MandatoryUpdate
	}

	/// <summary>
	/// The reply of Login/LoginIxdalorUser.
	/// </summary>
	private class LoginResultDTO
	{
		public string loginToken;
		public string userId;
	}

	// Kept across the scene load; Start reads and clears it.
	private static LoginErrorType pendingErrorType = LoginErrorType.None;
	private static string pendingErrorMessage = string.Empty;

	public static void OpenLoginAndShowMessage(LoginErrorType type, string message)
	{
		pendingErrorType = type;
		pendingErrorMessage = message;
		Application.LoadLevel("LoginScene");
	}

	void Start()
	{
		LoginErrorType errorType = pendingErrorType;
		pendingErrorType = LoginErrorType.None;

		switch (errorType)
		{
		case LoginErrorType.None:
			Login();
			break;
		case LoginErrorType.MandatoryUpdate:
			// Nothing else happens here; the popup sends the player to the store.
			UpdatePopupViewController updatePopup = UpdatePopupViewController.CreatePopup();
			updatePopup.Show();
			break;
		case LoginErrorType.AuthenticationExpired:
			ShowError("SESSION EXPIRED", "Your session has expired. Press OK to log in again.");
			break;
		case LoginErrorType.Maintenance:
			ShowError("MAINTENANCE", "The server is down for maintenance. Please try again later.");
			break;
		default:
			ShowError("ERROR", pendingErrorMessage);
			break;
		}
	}

	/// <summary>
	/// OK on the alert tries the login again.
	/// </summary>
	private void ShowError(string title, string message)
	{
		AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
		alert.Show(title, "ERROR", message, delegate(AlertPopupViewController obj) {
			obj.Hide();
			Login();
		});
	}

	#region Login

	private void Login()
	{
		LoginDAL.LoginIxdalorUser(OnLoggedIn, Singleton<GameParameters>.Instance.User.Name);
	}

	private void OnLoggedIn(Result result)
	{
		if (!result.Success)
		{
			ShowError("LOGIN FAILED", result.ErrorInfo.Message);
			return;
		}

		LoginResultDTO login = result.GetData<LoginResultDTO>();
		GameParameters gameParameters = Singleton<GameParameters>.Instance;
		gameParameters.loginToken = login.loginToken;
		gameParameters.User.ID = login.userId;
		PlayerPrefs.SetString("userid", login.userId);
		PlayerPrefs.Save();

		// The user outlives this scene, so both handlers unsubscribe when either runs.
		gameParameters.User.OnUserUpdate += OnUserUpdated;
		gameParameters.User.OnUserUpdateFialed += OnUserUpdateFailed;
		gameParameters.User.UpdateUserData(true, true);
	}

	/// <summary>
	/// A player without a robot begins the first run: the robot parts tutorial, once the game
	/// information and the bundle list it needs are loaded. Any other player goes to the splash.
	/// </summary>
	private void OnUserUpdated()
	{
		StopListening();
		User user = Singleton<GameParameters>.Instance.User;
		if (user.RobotConfigurations.Count > 0)
		{
			Application.LoadLevel("SplashScreen");
			return;
		}

		user.IsFirstTimeTutorial = true;
		LoadingGameData loader = gameObject.AddComponent<LoadingGameData>();
		loader.OnDownloadCompleteEvent += delegate { Application.LoadLevel("RobotPartsTutorial"); };
		loader.LoadGameInformation();
	}

	private void OnUserUpdateFailed()
	{
		StopListening();
		ShowError("LOGIN FAILED", "Your player data could not be loaded.");
	}

	private void StopListening()
	{
		User user = Singleton<GameParameters>.Instance.User;
		user.OnUserUpdate -= OnUserUpdated;
		user.OnUserUpdateFialed -= OnUserUpdateFailed;
	}

	#endregion
}
