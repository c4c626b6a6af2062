/*
 * Update prompt popup. CreatePopup instantiates it from a prefab under the first child of "UI
 * Root". Show and Hide fade the panel alpha over 0.3 seconds, and fading out destroys the popup.
 * The download button opens the store page for the running platform.
 */
using System.Collections;
using UnityEngine;
using FENRIREX;


public class UpdatePopupViewController : ViewController
{
	/// <summary>
	/// Toggles the child named "Texture"; does nothing if there is no such child.
	/// </summary>
	public void SetBackgroundDimmingEnabled(bool enabled) {
		Transform texture = this.transform.FindChild("Texture");
		if(texture == null) {return;}
		texture.gameObject.SetActive(enabled);
	}

	public void Show() {
		AudioController.Play("Popup");
		StartCoroutine(FadeRoutine(0.0f, 1.0f));	
	}

	public void Hide() {
		UIPanel panel = this.GetComponent<UIPanel>();
		StartCoroutine(FadeRoutine(panel.alpha, 0.0f));
	}

	/// <summary>
	/// Progress is squared, giving an ease-in curve. A fade ending at 0 or below deactivates and
	/// destroys the popup, so Hide ends its life.
	/// </summary>
	IEnumerator FadeRoutine(float from, float to) {
		float fadeTime = 0.0f;
		float duration = 0.3f;
		
		UIPanel panel = this.GetComponent<UIPanel>();
		panel.alpha = from;
		
		while(fadeTime < duration) {
			fadeTime+= Time.deltaTime;
			float progress = fadeTime/duration;
			progress*=progress;
			panel.alpha = Mathf.Lerp(from, to, progress);
			yield return 0;
		}
		panel.alpha = to;

		if(to <= 0.0f) {
			this.gameObject.SetActive(false);
			Destroy(this.gameObject);
		}
	}
	
	public void btn_download_OnClick() {
		AudioController.Play("Btn_Forward");

		// Other platforms open nothing.
		switch(Application.platform) {
		case RuntimePlatform.Android:
			Application.OpenURL("market://details?id=com.example.robot");
			break;
		case RuntimePlatform.IPhonePlayer:
			Application.OpenURL("https://itunes.apple.com/app/idYOUR_APP_ID?mt=8"); 
			break;
		}

	}
	
	
	/// <summary>
	/// Without a "UI Root" the popup stays at the top level. Setting the parent keeps world scale,
	/// so the local scale is reset to one afterwards.
	/// </summary>
	public static UpdatePopupViewController CreatePopup() {
		GameObject uiRoot = GameObject.Find("UI Root");
		Transform parent = null;

		if(uiRoot != null) {
			parent = uiRoot.transform.GetChild(0);
		}
		
		UpdatePopupViewController popupPrefab =  Resources.Load<UpdatePopupViewController>("Prefabs/UpdatePopup");
		UpdatePopupViewController instance = GameObject.Instantiate(popupPrefab) as UpdatePopupViewController;
		instance.transform.parent = parent;
		instance.transform.localScale = Vector3.one;
		return instance;
	}
}
