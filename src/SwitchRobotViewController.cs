/*
 * Shows the player's robot in a garage-style view and lets the player page through up to three
 * robot configuration slots. A dedicated camera renders the robot into a square render texture,
 * which a UI texture displays. An owned slot loads its stored configuration through LoadRobot,
 * which builds the robot asynchronously and swaps it in with the SwitchRobot coroutine. A slot the
 * user does not own darkens the robot and shows a purchase panel, and the popup callbacks add the
 * slot. A highlight coroutine pulses emissive color on parts whose affinity matches a dance, and a
 * circuit-board panel fades in and out while holding a reference to its icon asset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;

public class SwitchRobotViewController : ViewController
{
	public Color highlightColor = Color.white;
	public AnimationCurve highlightCurve;
	/// <summary>
	/// Per-slot indicator sprites, indexed 0 to MaxRobotConfigs-1 and found in Start by child name
	/// plus slot number; SetRobotConfigIndicatorSprites keeps exactly one of the four active for
	/// each slot.
	/// </summary>
	private UISprite[] lockedOnSprites = new UISprite[MaxRobotConfigs];
	private UISprite[] lockedOffSprites = new UISprite[MaxRobotConfigs];
	private UISprite[] configOnSprites = new UISprite[MaxRobotConfigs];
	private UISprite[] configOffSprites = new UISprite[MaxRobotConfigs];
	public StorePopupViewController popupViewController;	
	
	/// Member Variables ---------------------------------
	
	private User user;
	private Robot robot;
	private UITexture robotRenderElement;
	private RenderTexture renderTexture;
	
	private UISprite btnLeftArrowSprite;
	private UIWidget robotConfigWidget;
	private UISprite btnRightArrowSprite;
	
	private string danceAffinity;
	private RobotAffinityConfiguration robotAffinityConfig;
	/// <summary>
	/// Guards PlayPartsHighlight so only one highlight loop runs; clearing it ends the loop on the
	/// next frame it resumes.
	/// </summary>
	private bool showHighlight = false;
	
	/// <summary>
	/// The slot being viewed. It can be one past the last owned slot (with 2 owned it can be 2),
	/// which is what brings up the purchase panel; user.SelectedRobot is only set to owned slots in
	/// this code.
	/// </summary>
	private int selectedConfigItem;
	
	/// <summary>
	/// Name of the circuit-board icon asset currently referenced, kept so that reference can be
	/// released when the icon is replaced or the panel fades out.
	/// </summary>
	private string lastCircuitboardIcon;
	private bool showingCircuitBoard = false;
	
	public RobotAssemblyViewController assemblyViewController;
	public MainMenuViewController mainMenuViewController;
	
	public bool IsBuyingRobotConfiguration {
		get {
			return isBuyingRobotConfiguration;
		}
	}
	
	/// <summary>
	/// Configuration of the robot on screen, which after the dictionary overload of LoadRobot need
	/// not match any stored user configuration; null until the first robot has been switched in.
	/// </summary>
	public RobotConstructorUtil.Configuration DisplayedConfiguration {
		get {
			if(robot == null) {
				return null;
			}
			
			return robot.configuration;
		}
	}
	
	/// <summary>
	/// Set when the purchase popup opens and cleared by either popup callback.
	/// </summary>
	private bool isBuyingRobotConfiguration = false;

	/// ---------------------------------- Member Variables
	
	const int MaxRobotConfigs = 3;
	
	// Use this for initialization
	void Start ()
	{
		user = Singleton<GameParameters>.Instance.User;
		
		robotRenderElement = this.FindChildWithName<UITexture>("tex_robot");
		
		btnLeftArrowSprite = this.FindChildWithName<UISprite>("btn_left_arrow");
		robotConfigWidget = this.FindChildWithName<UIWidget>("robot_config");
		btnRightArrowSprite = this.FindChildWithName<UISprite>("btn_right_arrow");

		//Instantiate Particle
		GameObject particle = Resources.Load("Particles/Character_Switch") as GameObject;
		GameObject particleObj = Instantiate(particle) as GameObject;
		particleObj.transform.position = new Vector3(0.0f, -10.0f, 0.7f);
		switchRobotParticle = particleObj.GetComponent<ParticleSystem>();

		//Instatiate Camera
		int renderTextureSideSize = 1024;
		if(Screen.height < 768) {
			renderTextureSideSize = 512;
			//To allow a smaller size of the Render Texture
		}
		renderTexture = new RenderTexture(renderTextureSideSize, renderTextureSideSize, 16, RenderTextureFormat.ARGB32);
		cameraObject = new GameObject("RobotCamera");
		Camera robotCamera = cameraObject.AddComponent<Camera>();
			cameraObject.transform.position = new Vector3(0.05f,-8.93f,2.55f);
		cameraObject.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
		robotCamera.targetTexture = renderTexture;
		robotCamera.aspect = 1.0f;
		robotCamera.backgroundColor = new Color(0,0,0,0);
		robotRenderElement.mainTexture = renderTexture;
		
		// Only the MainMenu scene loads a robot here; in other scenes nothing is shown until a
		// LoadRobot overload is called.
		if(Application.loadedLevelName == "MainMenu") {
			LoadRobot();
		}
		
		for (int i = 0; i < MaxRobotConfigs; i++)
		{
			lockedOnSprites[i] = this.FindChildWithName<UISprite>("img_locked_on_" + i);
			lockedOffSprites[i] = this.FindChildWithName<UISprite>("img_locked_off_" + i);
			configOnSprites[i] = this.FindChildWithName<UISprite>("img_config_on_" + i);
			configOffSprites[i] = this.FindChildWithName<UISprite>("img_config_off_" + i);
		}
		
		// The view opens on the user's selected slot, so the arrows step from there.
		selectedConfigItem = user.SelectedRobot;
		
		SetRobotConfigIndicatorSprites();
		
		showingCircuitBoard = false;
		
		// Hide Circuit Board initially
		UIWidget circuitBoardPanel = this.FindChildWithName<UIWidget>("special_dance");
		if(circuitBoardPanel != null) {
			circuitBoardPanel.gameObject.SetActive(false);
		}
		
		UIWidget unlock_config = this.FindChildWithName<UIWidget>("unlock_config");
		if(unlock_config != null) {
			unlock_config.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Owned slots, those with an index below the configuration count, show a config sprite, and
	/// locked slots show a lock sprite. The "on" variant is used only for the selected slot.
	/// Example: with 2 owned and slot 2 selected, slots 0 and 1 show config-off and slot 2 shows
	/// locked-on.
	/// </summary>
	private void SetRobotConfigIndicatorSprites() {
		for (int i = 0; i < MaxRobotConfigs; i++)
		{
			if (i < user.RobotConfigurations.Count)
				{
				lockedOnSprites[i].gameObject.SetActive(false);
				lockedOffSprites[i].gameObject.SetActive(false);
				configOnSprites[i].gameObject.SetActive ((i == selectedConfigItem));
				configOffSprites[i].gameObject.SetActive (!(i == selectedConfigItem));
			}
			else
			{
				lockedOnSprites[i].gameObject.SetActive(i == selectedConfigItem);
				lockedOffSprites[i].gameObject.SetActive(!(i == selectedConfigItem));
				configOnSprites[i].gameObject.SetActive(false);
				configOffSprites[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The render texture and camera object are created in Start outside this object's hierarchy,
	/// so they are destroyed here explicitly.
	/// </summary>
	public override void OnDestroy() {
		base.OnDestroy();
		NotificationCenter.RemoveObserver(this);
		Destroy(renderTexture);
		Destroy(cameraObject);
	}
		
	/// <summary>
	/// Rebuilds from the user's selected stored configuration. A switchPartType makes the robot
	/// play that part's equip animation after the swap instead of the idle one.
	/// </summary>
	public void LoadRobot(string switchPartType = null)
	{
		UpdateCircuitBoard();
		RobotConstructorUtil.Configuration newConfig = user.GetRobotConfiguration();
		LoadRobot(newConfig, switchPartType);
	}
	
	public void LoadRobotWithCallback(System.Action onLoadedCallback)
	{
		UpdateCircuitBoard();
		
		RobotConstructorUtil.Configuration newConfig = user.GetRobotConfiguration();
		LoadRobot(newConfig, null, onLoadedCallback);
	}
	
	/// <summary>
	/// Waits for the end of the frame, then polls for up to about 0.5 seconds of frame time for a
	/// robot to exist. If none appears, the animation is skipped.
	/// </summary>
	public IEnumerator PlayRobotAnimationDelayed(string animationName)
	{
		// Must wait until at least the end of this frame before trying to access the robot's animation
		yield return new WaitForEndOfFrame();

		// Also must be sure that the robot has loaded in the meantime
		float maxWaitTime = 0.5f;
		float time = 0.0f;
		while(robot==null && time < maxWaitTime) {
			time+= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		if(robot!=null) {
			robot.Play(animationName);
		}
	}
	
	/// <summary>
	/// Model indices used here: 0 legs, 1 torso, 2 left arm, 3 right arm, 4 head.
	/// </summary>
	public void LoadRobot(Dictionary<GarageFilter, string> selectedRobotPartIdentifiers, System.Action onLoadedCallback = null)
	{
		RobotConstructorUtil.Configuration desiredConfiguration = new RobotConstructorUtil.Configuration();
		
		foreach(KeyValuePair<GarageFilter, string> curSelectedPart in selectedRobotPartIdentifiers) {
			string assetIdentifier = curSelectedPart.Value;
		
			switch(curSelectedPart.Key) {
			case GarageFilter.LeftArms:
				desiredConfiguration.Models[2] = assetIdentifier;
				break;
			case GarageFilter.RightArms:
				desiredConfiguration.Models[3] = assetIdentifier;
				break;
			case GarageFilter.Legs:
				desiredConfiguration.Models[0] = assetIdentifier;
				break;
			case GarageFilter.Torso:
				desiredConfiguration.Models[1] = assetIdentifier;
				break;
			case GarageFilter.Head:
				desiredConfiguration.Models[4] = assetIdentifier;
				break;
			}
		}

		// Set default part for body
		RobotPartInfoDTO maidBotPart = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(
			p => p.Name == "Maid Bot" && p.Locations.Contains("Tutorial")
		);
		// Each of the five slots left empty gets the Maid Bot part found for the Tutorial location
		// and is flagged hidden, so every model index has an asset but only the chosen parts show.
		for(int i=0; i<5; i++) {
			if(string.IsNullOrEmpty(desiredConfiguration.Models[i])) {
				desiredConfiguration.Models[i] = maidBotPart.AssetIdentifier;
				desiredConfiguration.Hide[i] = true;
			}
		}
		
		LoadRobot(desiredConfiguration, null, onLoadedCallback);
		UpdateCircuitBoard();
	}
	
	/// <summary>
	/// If the requested configuration is identical to the robot already shown, nothing is rebuilt:
	/// only the animation is replayed and the callback fires. Otherwise BuildRobot runs
	/// asynchronously and its callback starts SwitchRobot. Until that runs, robot and
	/// DisplayedConfiguration still refer to the old robot.
	/// </summary>
	private void LoadRobot(RobotConstructorUtil.Configuration configuration, string switchPartType = null, System.Action onLoadedCallback = null)
	{
		if(robot != null && RobotConstructorUtil.Configuration.IsIdenticalConfiguration(
				robot.configuration, configuration)) {
			// New configuration is the same as the old one so we don't need to do anything, except maybe play an animation.
			if(string.IsNullOrEmpty(switchPartType)) {
				StartCoroutine( PlayRobotAnimationDelayed("idle_nomusic_breathe") );
			} else {
				this.PlayPartAnimation(switchPartType);
			}
			
			if(onLoadedCallback != null) {
				onLoadedCallback();
			}
			
			return;
		}
		
		Singleton<RobotConstructorUtil>.Instance.BuildRobot(
			"PlayerRobot", 
			configuration, 
			false, 
			delegate(Robot loadedRobot) {
				StartCoroutine(
					SwitchRobot(
						configuration,
						loadedRobot,
						switchPartType,
						onLoadedCallback
					)
				);
			}
		);
		
	}
	
	/// <summary>
	/// Starts the particle burst and sound, then waits 0.15 seconds before swapping. It releases
	/// the asset reference for every model of the old robot, destroys it, adopts the new one and
	/// refreshes the affinity config that PlayPartsHighlight reads.
	/// </summary>
	IEnumerator SwitchRobot(RobotConstructorUtil.Configuration configuration, Robot loadedRobot, string switchPartType = null, System.Action onLoadedCallback = null)
	{
		switchRobotParticle.Play();		
		AudioController.Play("SwitchParts");
		
		yield return new WaitForSeconds(0.15f);

		if(robot != null) {
			foreach(string currentModel in robot.configuration.Models) {
				Singleton<AssetBundles>.Instance.ReleaseAssetReference(currentModel);
			}
			Destroy(robot.gameObject);
			robot = null;
		}
		

		robot = loadedRobot;
		// The robot is placed at y = -10, next to the particle at (0, -10, 0.7). The camera at z =
		// 2.55 is rotated 180 degrees to look back toward it.
		robot.transform.localPosition = new Vector3(0.0f, -10.0f, 0.0f);
		robotAffinityConfig = user.GetCurrentRobotAffinityConfiguration();
		
		if(string.IsNullOrEmpty(switchPartType)) {
			StartCoroutine( PlayRobotAnimationDelayed("idle_nomusic_breathe") );
		} else {
			this.PlayPartAnimation(switchPartType);
		}
		
		if(onLoadedCallback != null) {
			onLoadedCallback();
		}
	}
	
	public void PlayPartAnimation(string switchPartType)
	{
		string equipAnimationName = Robot.GetEquipAnimation(switchPartType);
		StartCoroutine( PlayRobotAnimationDelayed(equipAnimationName) );
	}
	
	/// <summary>
	/// If the view is past the user's selected slot, both the view and the selection snap to the
	/// last owned slot. Example: with 2 owned, SelectedRobot 1 and viewing 2, both become 1.
	/// </summary>
	public void SwitchToOwnedRobot()
	{
		if(user != null && selectedConfigItem > user.SelectedRobot) {
			user.SelectedRobot = user.RobotConfigurations.Count - 1;
			selectedConfigItem = user.RobotConfigurations.Count - 1;
			SetRobotVisability();
			SetRobotConfigIndicatorSprites();
		}
	}
	
	/// <summary>
	/// The sprites are looked up again before hiding.
	/// </summary>
	public void HideSwitchButtons()
	{
		SwitchToOwnedRobot();
		btnLeftArrowSprite = this.FindChildWithName<UISprite>("btn_left_arrow");
		robotConfigWidget = this.FindChildWithName<UIWidget>("robot_config");
		btnRightArrowSprite = this.FindChildWithName<UISprite>("btn_right_arrow");
		
		btnLeftArrowSprite.gameObject.SetActive(false);
		robotConfigWidget.gameObject.SetActive(false);
		btnRightArrowSprite.gameObject.SetActive(false);
	}
	
	public void ShowSwitchButtons()
	{
		btnLeftArrowSprite = this.FindChildWithName<UISprite>("btn_left_arrow");
		robotConfigWidget = this.FindChildWithName<UIWidget>("robot_config");
		btnRightArrowSprite = this.FindChildWithName<UISprite>("btn_right_arrow");
		
		btnLeftArrowSprite.gameObject.SetActive(true);
		robotConfigWidget.gameObject.SetActive(true);
		btnRightArrowSprite.gameObject.SetActive(true);
	}
	
	
	/// <summary>
	/// For an owned slot, the robot gets a white tint, the unlock panel is hidden and the robot
	/// reloads if the slot differs from the user's selection. The circuit board is reshown only
	/// while the main menu is inactive. For an unowned slot, the robot is tinted black with full
	/// alpha and the unlock panel shows the price.
	/// </summary>
	public void SetRobotVisability()
	{		
		// Find buy robot config dialog
		UIWidget buyRobotConfigPanel = this.FindChildWithName<UIWidget>("unlock_config");
		
		if(selectedConfigItem < user.RobotConfigurations.Count) {
			
			// Set strenth of robot to one
			if(robotRenderElement != null) {
				robotRenderElement.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			
			// Hide unlock panel
			if(buyRobotConfigPanel != null) {
				buyRobotConfigPanel.gameObject.SetActive(false);
			}
			
			if(selectedConfigItem != user.SelectedRobot) {
				user.SelectedRobot = selectedConfigItem;
				LoadRobot();
			}
			
			// Show special dance panel
			if(!mainMenuViewController.gameObject.activeSelf) {
				if(showingCircuitBoard) {
					UIWidget circuitBoardPanel = this.FindChildWithName<UIWidget>("special_dance");
					if(circuitBoardPanel != null) {
						circuitBoardPanel.gameObject.SetActive(true);
					}
				}
			}
		} else {
			// Darken robot
			if(robotRenderElement != null) {
				robotRenderElement.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			}
			
			// Show unlock panel
			if(buyRobotConfigPanel != null) {			
				buyRobotConfigPanel.gameObject.SetActive(true);			
				GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;
				// Price: the slot-2 cost while the user owns one configuration, the slot-3 cost
				// once they own more than one. btn_tab_to_unlock_OnClick uses the same rule.
				int robotConfigCost = gameInfo.RobotConfigurationSlot2Cost;
				if(user.RobotConfigurations.Count > 1) robotConfigCost = gameInfo.RobotConfigurationSlot3Cost;
				
				UILabel lbl_amount = this.FindChildWithName<UILabel>("lbl_amount");
				if(lbl_amount != null) {
					lbl_amount.text = robotConfigCost.ToString();
				}
				
				
				// Also hide special dance board
				UIWidget circuitBoardPanel = this.FindChildWithName<UIWidget>("special_dance");
				if(circuitBoardPanel != null) {
					circuitBoardPanel.gameObject.SetActive(false);
				}	
			}
		}
	}
		
	public void btn_left_arrow_OnClick()
	{
		AudioController.Play("Btn_Down");
		selectedConfigItem = Mathf.Max(0, selectedConfigItem-1);
		
		SetRobotVisability();
		SetRobotConfigIndicatorSprites();
	}
	
	public void btn_right_arrow_OnClick()
	{
		AudioController.Play("Btn_Up");
		// With 1 owned the arrow stops at slot 1, which is unowned. With 3 owned it stops at slot
		// 2 (MaxRobotConfigs - 1).
		int maxAllowedRobots = Mathf.Min(MaxRobotConfigs - 1, user.RobotConfigurations.Count);
		selectedConfigItem = Mathf.Min(selectedConfigItem+1, maxAllowedRobots);
	
		SetRobotVisability();
		SetRobotConfigIndicatorSprites();
	}
	
	/// <summary>
	/// The new slot is filled by adding the last existing configuration entry to the list again,
	/// and that slot is then selected. SelectedRobot already equals the viewed slot when
	/// SetRobotVisability runs, so that call does not reload the robot.
	/// </summary>
	public void OnPurchaseComplete()
	{
		var robotConfiguration = user.RobotConfigurations[user.RobotConfigurations.Count - 1];
		user.RobotConfigurations.Add( robotConfiguration );
		user.SelectedRobot = user.RobotConfigurations.Count - 1;
		Singleton<FlurryController>.Instance.RobotRigAdded( user.RobotConfigurations.Count );
		SetRobotVisability();
		SetRobotConfigIndicatorSprites();
		
		isBuyingRobotConfiguration = false;
	}
	
	private void OnPurchaseCancel() 
	{
		isBuyingRobotConfiguration = false;
	}
	
	public void btn_tab_to_unlock_OnClick()
	{
		AudioController.Play("Btn_Forward");
		
		GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;
		int robotConfigCost = gameInfo.RobotConfigurationSlot2Cost;
		if(user.RobotConfigurations.Count > 1) robotConfigCost = gameInfo.RobotConfigurationSlot3Cost;
		
		// Shop item priced in gears only. OnPurchaseComplete and OnPurchaseCancel both clear
		// isBuyingRobotConfiguration.
		ShopItemInfoDTO robotShopConfig = new ShopItemInfoDTO();
		robotShopConfig.Name = "Robot Configuration";
		robotShopConfig.Category = string.Empty;
		robotShopConfig.CostGears = robotConfigCost;
		robotShopConfig.CostNutsAndBolts = 0;
		robotShopConfig.CostTrophies = 0;
		robotShopConfig.IconAssetIdentifier = "RobotConfiguration";
		
 		popupViewController.Show(robotShopConfig, true, OnPurchaseComplete, OnPurchaseCancel);
		
		isBuyingRobotConfiguration = true;
	}
	
	/// <summary>
	/// Each call resets all parts to black and stores the new affinity. A running highlight loop
	/// picks up the new affinity on its next frame instead of a second loop being started.
	/// </summary>
	public void StartHighlightAffinityParts(string danceAffinity)
	{	
		this.danceAffinity = danceAffinity;
		this.ResetPartEmissiveColors();
				
		if(showHighlight == false) {
			showHighlight = true;
			StartCoroutine(PlayPartsHighlight());			
		}
	}
	
	public void StopHighlightAffinityParts()
	{
		showHighlight = false;
		this.ResetPartEmissiveColors();
	}
	
	IEnumerator PlayPartsHighlight()
	{
		// One pulse lasts as long as the time of the curve's last key. Each frame, Time.time
		// modulo that length is divided by it and used to evaluate the curve. Example: a last key
		// at 2 and Time.time 5 give 1 / 2, so the curve is evaluated at 0.5.
		float totalTime = highlightCurve.keys[highlightCurve.length-1].time;
		
		while(showHighlight)
		{
			// Idles frame by frame until the robot has an affinity configuration and a dance
			// affinity is set.
			if(robotAffinityConfig == null || string.IsNullOrEmpty(danceAffinity))
			{
				// No robot affinity set
				yield return null;
				continue;
			}
			
			float currentHighlightTime = Time.time % totalTime;
			Color emissiveColor = Color.Lerp(Color.black, highlightColor, highlightCurve.Evaluate(currentHighlightTime / totalTime));
			
			if(robotAffinityConfig.Legs.Affintys.Contains(danceAffinity))			
				robot.SetPartEmissiveColor("Legs", emissiveColor);
			if(robotAffinityConfig.ArmLeft.Affintys.Contains(danceAffinity))
				robot.SetPartEmissiveColor("Arm_Left", emissiveColor);
			if(robotAffinityConfig.ArmRight.Affintys.Contains(danceAffinity))
				robot.SetPartEmissiveColor("Arm_Right", emissiveColor);
			if(robotAffinityConfig.Torso.Affintys.Contains(danceAffinity))
				robot.SetPartEmissiveColor("Torso", emissiveColor);
			if(robotAffinityConfig.Head.Affintys.Contains(danceAffinity))
				robot.SetPartEmissiveColor("Head", emissiveColor);			
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Sets all five parts back to black; does nothing while no robot is loaded.
	/// </summary>
	private void ResetPartEmissiveColors()
	{
		if(robot == null) return;
		
		Color black = Color.black;
		
		robot.SetPartEmissiveColor("Legs", black);
		robot.SetPartEmissiveColor("Torso", black);
		robot.SetPartEmissiveColor("Arm_Left", black);
		robot.SetPartEmissiveColor("Arm_Right", black);
		robot.SetPartEmissiveColor("Head", black);
	}
	
	/// <summary>
	/// The flag must be set first because UpdateCircuitBoard returns early without it. The fade is
	/// started by name so SetCircuitBoardVisible can stop it.
	/// </summary>
	public void ShowCircuitBoard()
	{
		showingCircuitBoard = true;
		UpdateCircuitBoard();	
		StartCoroutine("FadeCircuitBoard", 1);
	}
	
	public void HideCircuitBoard()
	{
		if(!showingCircuitBoard) {
			return;
		}
		showingCircuitBoard = false;
		StartCoroutine("FadeCircuitBoard", 0);
	}
	
	public void SetCircuitBoardVisible(bool isVisible)
	{
		// Stops any fade in progress so the old and new fades don't both drive the alpha.
		StopCoroutine("FadeCircuitBoard");
		if(isVisible) {
			ShowCircuitBoard();
		} else {
			HideCircuitBoard();
		}
	}
	
	/// <summary>
	/// Runs only while the board is showing. The board is found from the user's current
	/// circuit-board ID, and an unknown ID hides the panel instead. The icon loads asynchronously:
	/// on arrival, the previous icon reference is released and the new name recorded.
	/// </summary>
	public void UpdateCircuitBoard()
	{
		if(!showingCircuitBoard) {
			return;
		}
		
		User user = Singleton<GameParameters>.Instance.User;
		
		string currentCircuitBoard = user.GetCurrentCircuitBoard();
		
		CircuitBoardInfoDTO circuitBoard = Singleton<GameParameters>.Instance.GameInfo.CircuitBoards.Find ( c => c.ID == currentCircuitBoard);
		if(circuitBoard == null) {
			HideCircuitBoard();
			return;
		}
		
		// Set texture
		UITexture circuitBoardIcon = this.FindChildWithName<UITexture>("tex_circuit_board");
		if(circuitBoardIcon != null) {

			string iconName = circuitBoard.AssetIdentifier+"_icon";
			Singleton<AssetBundles>.Instance.LoadAsset(iconName, "Icons/", true, delegate(UnityEngine.Object asset) {
				if(lastCircuitboardIcon != null) {
					Singleton<AssetBundles>.Instance.ReleaseAssetReference(lastCircuitboardIcon);
				}
				lastCircuitboardIcon = iconName;
				var tex = asset as Texture;
				circuitBoardIcon.mainTexture = tex;
			});
		}
		
		// Set name
		UILabel circuitBoardName = this.FindChildWithName<UILabel>("lbl_special_dance_name");
		if(circuitBoardName != null) {	
			circuitBoardName.text = circuitBoard.Name;
		}
	}
	
	/// <summary>
	/// Fades over 0.1 seconds with a squared progress, so halfway through the time the alpha has
	/// covered a quarter of the distance. The panel is active if either end is visible. A fade to 0
	/// deactivates the panel and releases the icon reference.
	/// </summary>
	IEnumerator FadeCircuitBoard(float to)
	{
		float fadeTime = 0;
		float duration = 0.1f;

		UIWidget panel = this.FindChildWithName<UIWidget>("special_dance");
		if(panel == null) yield break;
		float from = panel.alpha;
		
		// If panel isn't active, then this is due to WidgetPresenter
		// being fooled by widget with alpha 0.
		if(!panel.gameObject.activeSelf) from = 0;
		
		panel.gameObject.SetActive(from > 0 || to > 0);
		
		// Already at the target: the activation above is the only change.
		if(from == to) {
			yield break;
		}
		
		while(fadeTime < duration) {
			fadeTime+= Time.deltaTime;
			float progress = fadeTime/duration;
			progress = progress*progress;
			panel.alpha = Mathf.Lerp(from, to, progress);
			yield return 0;
		}
		panel.alpha = to;
		if(to > 0) {
			panel.gameObject.SetActive(true);
		} else {
			panel.gameObject.SetActive(false);
			if(lastCircuitboardIcon != null) {
				Singleton<AssetBundles>.Instance.ReleaseAssetReference(lastCircuitboardIcon);
				lastCircuitboardIcon = null;
			}
		}
		
	}
	
	/// <summary>
	/// Returns sprites found in Start or in Show/HideSwitchButtons.
	/// </summary>
	public Transform GetLeftArrowTransform()
	{
		return btnLeftArrowSprite.transform;
	}
	
	public Transform GetRightArrowTransform()
	{
		return btnRightArrowSprite.transform;
	}
	
	private ParticleSystem switchRobotParticle;
	private GameObject cameraObject;
}
