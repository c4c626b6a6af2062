using UnityEngine;

public class IxdalorInitializer : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		
		// only Offline mode in editor
		if (Utilities.IsEditorPlatform) {
			this.OnInitComplete(); // make sure we won't hang on editor
			return;
		}
		
		// On any other non-editor platform no Ixdalor setup runs.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Ixdalor.Ixdalor.initializeIxdalorWithStandardParameters(GameConstants.ServerEnvironment, "Robot-iOS", "1.0.7", GameConstants.Ixdalor_iOS_Key, GameConstants.Ixdalor_iOS_Secret);
		} else if (Application.platform == RuntimePlatform.Android) {
			Ixdalor.Ixdalor.initializeIxdalorWithStandardParameters(GameConstants.ServerEnvironment, "Robot-Android", "1.0.7", GameConstants.Ixdalor_Android_Key, GameConstants.Ixdalor_Android_Secret);
		}
		Kamcord.WhitelistAll();
        // OnInitComplete is the callback here, so the login scene only loads after Facebook init
        // reports back.
        FB.Init(OnInitComplete, null);
	}
	
	void OnInitComplete()
	{
		// Invoke finds the method by name through reflection, so renaming LoadLoginScene silently
		// stops the scene load. The 0.5 second delay runs on scaled time.
		this.Invoke("LoadLoginScene", 0.5f);
	}
	
	void LoadLoginScene()
	{
		Application.LoadLevel("LoginScene");
	}
}
