/*
 * Shows the parts from a gacha purchase one at a time. SetReceivedParts records them on the user
 * and picks the best owned copy of each part type. The screen then steps a warehouse robot and box
 * through pickup, drop, unfold and reveal for each part. The box's BoxDroppend and BoxUnfolded
 * events, together with the skip, unfold, equip and continue buttons, move the UI between these
 * stages, while currentItem tracks the part on show. Equipping writes the best copy into the
 * selected robot configuration. After the last part, the screen either saves configurations behind
 * a spinner or moves straight to nextViewController.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using FENRIREX;

public class GachaRewardViewController : ViewController
{
	public ViewController nextViewController;
	public SwitchRobotViewController robotController;
	public WarehouseRobot warehouseRobot;
	public WarehousBox warehousBox;
	
	private List<RobotPart> receivedParts = new List<RobotPart>();
	/// <summary>
	/// Holds one part per RobotPartInfoID across everything the user owns; equip uses this copy
	/// rather than the one just received.
	/// </summary>
	private List<RobotPart> uniqueParts = new List<RobotPart>();
	
	/// <summary>
	/// Index into receivedParts of the part on show; it is -1 when there are none.
	/// </summary>
	private int currentItem = -1;
	
	/// <summary>
	/// canEquip is true only while the reward panel is revealed; partEquipt decides whether
	/// finishing saves robot configurations first.
	/// </summary>
	bool canEquip;
	bool partEquipt;
	
	private SpinnerPopupViewController spinner;
	
	/// <summary>
	/// Static, so the popup can set it before this screen runs; it is cleared on leaving, which
	/// also hides the warehouse robot.
	/// </summary>
	public static bool isStillTutorialAward = false;
	
	// for "NEW !" - Icon
	UISprite newIcon;
	/// <summary>
	/// Static, so every AnimateNewLabel run reads and advances the same timer.
	/// </summary>
	private static float currentTime = 0.0F;
	
	private List<ViewController> openPopups = new List<ViewController>();
	
	/// <summary>
	/// Counts asset references taken on unfold or skip; all of them are released when the last part
	/// is left.
	/// </summary>
	private AssetReferenceCounterUtil assetReferenceCounter = new AssetReferenceCounterUtil();

	public void SetReceivedParts(List<RobotPart> parts)
	{
		receivedParts = parts;
		User user = Singleton<GameParameters>.Instance.User;
		// Parts are added to the user before the NEW check, so owning no more copies than were
		// received later means first copy.
		user.RobotParts.AddRange(parts);
		
		// Clear
		uniqueParts.Clear();
		
		// Iterate over the list, get unique parts by ReceivedPartsInfoID, keeping the parts with more XP
		foreach (RobotPart robotPart in user.RobotParts)
		{
			// Search for already added part by info id
			RobotPart someRobotPart = uniqueParts.Find(p => p.RobotPartInfoID == robotPart.RobotPartInfoID);
			// For example, copies with XP 10 and 20 keep the 20; with equal XP, the copy with the
			// earlier EarnedDate stays.
			if (someRobotPart != null)
			{
				// We already have a part of this type
				if (someRobotPart.XP < robotPart.XP)
				{
					// Remove the previous part and add the new one, because it has more XP
					uniqueParts.Remove(someRobotPart);
					uniqueParts.Add(robotPart);
				}else if(someRobotPart.XP == robotPart.XP){
					if(someRobotPart.EarnedDate > robotPart.EarnedDate)
					{
						uniqueParts.Remove(someRobotPart);
						uniqueParts.Add(robotPart);
					}
				}
			}
			else
			{
				// We did not have this type so far, so add the part
				uniqueParts.Add(robotPart);
			}
		}
		
		// Restarts the sequence at the first part, with nothing equipped and the equip button
		// locked until a reward panel is revealed.
		currentItem = 0;
		partEquipt = false;
		canEquip = false;
		if (receivedParts.Count == 0)
			currentItem = -1;
	
		// Handlers are removed before they are added, so repeated purchases attach them once.
		warehousBox.BoxDroppend -= ShowUnfollButtonPanel;
		warehousBox.BoxUnfolded -= ShowRewardPanel;
		warehousBox.BoxDroppend += ShowUnfollButtonPanel;
		warehousBox.BoxUnfolded += ShowRewardPanel;
	}
	
	protected override void WillTransitionIn()
	{
		base.WillTransitionIn();
		
		MainMenuViewController.currentActivePanel = this;
		// Each part starts hidden: the reward panel is transparent, and only the skip button
		// shows, and only outside the tutorial.
		ShowSkipButtonPanel ();
	}
	
	protected override void DidTransitionIn()
	{
		// Starts the robot's pickup; the box's BoxDroppend event then brings up the unfold button.
		warehouseRobot.PickupBox();
	}
	
	public void btn_continue_OnClick()
	{
		AudioController.Play("Btn_Forward");
		
		// With three parts, clicks at indices 0 and 1 advance, and the click at index 2 finishes.
		if (currentItem < receivedParts.Count-1)
		{
			warehousBox.HidePart();
			currentItem++;
			ShowSkipButtonPanel();
			// Hiding the previous part and restarting the pickup reruns the whole reveal for the
			// next part.
			warehouseRobot.PickupBox();
		}
		else
		{
			assetReferenceCounter.ReleaseAllCountedAssetReference();
			
			// Last part reward --> go to next screen
			if(Singleton<GameParameters>.Instance.User.tags.Contains("tutorial_award_part_available"))
			{
				// Removing the tag ends tutorial routing, so later purchases use the chosen pool
				// and show the skip button.
				Singleton<GameParameters>.Instance.User.tags.Remove("tutorial_award_part_available");
			}
			
			if(!partEquipt)
			{
				warehousBox.HidePart();	
				TransitionToViewController(nextViewController, true);
				if(isStillTutorialAward) 
				{ 
					isStillTutorialAward = false; 
					warehouseRobot.gameObject.SetActive(false); 
				}
			}else{
				User user = Singleton<GameParameters>.Instance.User;
				// The save result arrives in UpdateRobotConfigurationsCallback, which hides the
				// spinner and leaves the screen on success.
				UserDAL.UpdateRobotConfigurations(user.GetUserRobotConfigurationDTOs(),UpdateRobotConfigurationsCallback);
				// Show spinner
				if (spinner == null)
				{
					spinner = SpinnerPopupViewController.CreateSpinner();
					spinner.Show ("SAVING...");
				}	
			}
		}
	}
	
	public void btn_skip_OnClick()
	{
		AudioController.Play("Btn_Forward");
		// The panel is revealed at once, while SkipPickup finishes the robot and box animations
		// behind it.
		ShowRewardPanel ();
		StartCoroutine(SkipPickup());
	}
	
	private IEnumerator SkipPickup()
	{
		yield return null;
		CenterPartTarget();
		
		// Waits for the robot's skipped pickup to finish before the box is told to skip.
		yield return warehouseRobot.SkipPickupBox();
		
		// Takes the same asset reference as the unfold path, because skipping bypasses
		// btn_unfold_OnClick.
		assetReferenceCounter.IncreaseReference(CurrentRobotPartInfoDTO.AssetIdentifier, 1);
		warehousBox.SkipPickupBox(CurrentRobotPartInfoDTO);
	}
	
	public void btn_unfold_OnClick()
	{
		AudioController.Play("Btn_Forward");
		
		UIWidget unfoldButton = FindChildWithName<UIWidget>("btn_unfold");
		if(unfoldButton != null)
		{
			unfoldButton.gameObject.SetActive(false);
		}
		
		// The reference stays counted until ReleaseAllCountedAssetReference at the end; the box's
		// BoxUnfolded event then calls ShowRewardPanel.
		assetReferenceCounter.IncreaseReference(CurrentRobotPartInfoDTO.AssetIdentifier, 1);
		warehousBox.UnfoldBox(CurrentRobotPartInfoDTO);
	}
	
	public void btn_equip_OnClick()
	{
		if (!canEquip)
		   return;
	           
		// Equips the user's best copy from uniqueParts, which can be an older, higher-XP copy
		// rather than the one received.
		RobotPart bestPart = uniqueParts.Find(p => p.RobotPartInfoID == CurrentRobotPartInfoDTO.ID);
		if(bestPart == null)
			return;
	
		User user = Singleton<GameParameters>.Instance.User;
		UserRobotConfiguration config = user.RobotConfigurations[user.SelectedRobot];
	
		// Type strings other than the five listed leave the configuration unchanged.
		switch(CurrentRobotPartInfoDTO.Type)
		{
			case "legs":
				config.Legs = bestPart;
				break;
			case "torso":
				config.Torso = bestPart;
				break;
			case "arm_left":
				config.ArmLeft = bestPart;
				break;
			case "arm_right":
				config.ArmRight = bestPart;
				break;
			case "head":
				config.Head = bestPart;
				break;
			default:
				break;
		}
		
		RobotPartData robotPartData = new RobotPartData()
			{ robotPart = bestPart, robotPartInfoDTO = CurrentRobotPartInfoDTO};
		Singleton<FlurryController>.Instance.UpdateRobotRig(false, robotPartData);
		robotController.LoadRobot(CurrentRobotPartInfoDTO.Type);
	
		// Once this is set, finishing the sequence saves robot configurations instead of leaving
		// directly.
		partEquipt = true;
	}
	
	void ShowSkipButtonPanel()
	{
		if(!Singleton<GameParameters>.Instance.User.tags.Contains("tutorial_award_part_available"))
		{
			UIPanel skipButton = FindChildWithName<UIPanel>("button_skip");
			if (skipButton != null)
			{
				skipButton.gameObject.SetActive(true);
			}
		}else{
			UIPanel skipButton = FindChildWithName<UIPanel>("button_skip");
			if (skipButton != null)
			{
				skipButton.gameObject.SetActive(false);
			}
		}
		
		UIWidget unfoldButton = FindChildWithName<UIWidget>("btn_unfold");
		if(unfoldButton != null)
		{
			unfoldButton.gameObject.SetActive(false);
		}
		
		UIPanel continueButton = FindChildWithName<UIPanel>("button_continue");
		if (continueButton != null)
		{
			continueButton.gameObject.SetActive(false);
		}
		
		UIPanel rewardPanel = FindChildWithName<UIPanel>("gacha_reward");
		if (rewardPanel != null)
		{
			rewardPanel.gameObject.SetActive(true);
			// The panel is made transparent rather than inactive, so the labels UpdateLabels sets
			// are in place when ShowRewardPanel sets alpha to 1.
			rewardPanel.alpha = 0;
			canEquip = false;
		}
		
		UpdateLabels ();
	}
	
	void ShowUnfollButtonPanel()
	{
		UIWidget unfoldButton = FindChildWithName<UIWidget>("btn_unfold");
		if(unfoldButton != null)
		{
			unfoldButton.gameObject.SetActive(true);
		}
		
		UIPanel skipButton = FindChildWithName<UIPanel>("button_skip");
		if (skipButton != null)
		{
			skipButton.gameObject.SetActive(false);
		}
		
		// Aligns the box's part target with the equip button before the unfold.
		CenterPartTarget();
	}
	
	void CenterPartTarget()
	{
		UISprite equipButton = FindChildWithName<UISprite>("btn_equip");
		if(equipButton == null) return;
		
		// Falls back to the first camera carrying a UICamera component when GUICamera is not set.
		Camera uiCamera = GUICamera;
		if (uiCamera == null)
		{
			Camera[] allCams = Camera.allCameras;
			foreach(Camera cam in allCams)
			{
				if (cam.GetComponent<UICamera>() != null)
				{
					uiCamera = cam;
					break;
				}
			}
		}
		
		// Viewport coordinates run from 0 to 1 across the camera, so the box gets the equip
		// button's position independent of screen size.
		Vector3 position = uiCamera.WorldToViewportPoint(equipButton.transform.position);
		
		warehousBox.CenterPartTarget(position);
		
	}
	
	void ShowRewardPanel()
	{
		UIWidget unfoldButton = FindChildWithName<UIWidget>("btn_unfold");
		if(unfoldButton != null)
		{
			unfoldButton.gameObject.SetActive(false);
		}
		
		UIPanel skipButton = FindChildWithName<UIPanel>("button_skip");
		if (skipButton != null)
		{
			skipButton.gameObject.SetActive(false);
		}
		
		UIPanel rewardPanel = FindChildWithName<UIPanel>("gacha_reward");
		if (rewardPanel != null)
		{
			rewardPanel.alpha = 1;
			canEquip = true;
		}
		
		// The continue button appears 0.1 s after the reveal.
		StartCoroutine(ShowContinuButton());
	}
	
	IEnumerator ShowContinuButton()
	{
		yield return new WaitForSeconds(0.1f);
		
		UIPanel continueButton = FindChildWithName<UIPanel>("button_continue");
		if (continueButton != null)
		{
			continueButton.gameObject.SetActive(true);
		}
	}
	
	void UpdateLabels()
	{
		// Nothing is labelled when there are no parts or the index is past the end.
		if (currentItem < 0 || currentItem >= receivedParts.Count)
			return;
		
		RobotPartInfoDTO robotPartInfo = CurrentRobotPartInfoDTO;
		
		UILabel title = FindChildWithName<UILabel>("lbl_part_title");
		if (title != null)
		{
			title.text = robotPartInfo.Name;
		}
		
		UILabel type = FindChildWithName<UILabel>("lbl_part_type");
		if (type != null)
		{
			type.text = robotPartInfo.DisplayableType;
		}
		
		UILabel rarity = FindChildWithName<UILabel>("lbl_part_rarity");
		if (rarity != null)
		{
			rarity.text = robotPartInfo.Rarity.ToString();
		}
		
		// Parts were added to the user in SetReceivedParts, so this count includes the received
		// ones. Receiving two copies of a part and owning two in all means new; owning three means
		// not new.
		RobotPart[] ownedCopies = Singleton<GameParameters>.Instance.User.RobotParts.FindAll(
		p => p.RobotPartInfoID == robotPartInfo.ID).ToArray();
		
		newIcon = FindChildWithName<UISprite>("img_new_gacha_part");
		if(newIcon != null)
		{
			// Owning only the copies just received, one or more, means the part is new.
			bool isNewPart = ownedCopies.Length == receivedParts.Count(p => p.RobotPartInfoID == robotPartInfo.ID);
			if(isNewPart)
			{
				StartCoroutine("AnimateNewLabel");
			}
			newIcon.gameObject.SetActive(isNewPart);
		}
	}
	
	IEnumerator AnimateNewLabel()
	{
		float totalTime = 1.2f;
		Vector3 originalPosition = newIcon.transform.localPosition;
		Vector3 originalScale = newIcon.transform.localScale;
		Vector3 offsetVector =  new Vector3(96f, -89f, 0f);
		float scaleFactor = 0.3f;
		
		if(newIcon != null)
		{
			while (currentTime <= totalTime)
			{
				// The sine of pi times normalized time rises from 0 to 1 at 0.6 s and falls back
				// to 0. At the peak, sinScale is 0.3: the icon grows by 0.3, shifts by -0.15 times
				// offsetVector, and its color reaches full white from 0.7 white at the ends.
				float normTime = currentTime / totalTime;
				float sin = Mathf.Sin(Mathf.PI*normTime);
				
				float sinScale = sin*scaleFactor;
				newIcon.color = (Color.white)*sinScale + (Color.white)*(1-scaleFactor);
				newIcon.transform.localScale = originalScale + new Vector3(sinScale, sinScale);
				newIcon.transform.localPosition = originalPosition - sinScale*0.5f*offsetVector;
				
				currentTime += Time.deltaTime;
				
				// currentTime is static and reset here, so the next part's animation starts from
				// zero; this one ends after its single pulse.
				if (currentTime >= totalTime)
				{
					newIcon.transform.localScale = originalScale;
					newIcon.transform.localPosition = originalPosition;
					currentTime = 0.0f;
					yield break;
				}
				yield return 0f;
	    	}
		}
	}
		
	private RobotPartInfoDTO CurrentRobotPartInfoDTO
	{
		get {
			// Expects currentItem to index receivedParts; returns null when that part is null or
			// no game-info entry matches its RobotPartInfoID.
			RobotPart robotPart = receivedParts[currentItem];
	
			if (robotPart == null)
				return null;
	
			return Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(p => p.ID == robotPart.RobotPartInfoID);
		}
	}

	private void UpdateRobotConfigurationsCallback(Result result)
	{
		// Hide spinner
		if (spinner != null)
		{
			spinner.Hide();
			spinner = null;
		}
		// On failure the screen stays and partEquipt stays true, so the next continue click tries
		// the save again.
		if (result.Success)
		{
			warehousBox.HidePart();
			TransitionToViewController(nextViewController, true);
			
			if(isStillTutorialAward) 
			{ 
				isStillTutorialAward = false; 
				warehouseRobot.gameObject.SetActive(false); 
			}
		}
		else 
		{
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			// The alert is tracked in openPopups until CloseAlert removes it.
			openPopups.Add(alert);
			alert.ShowWithMessages("ERROR-14", "UPDATE FAILED", "ERROR", result.ErrorInfo.Message, CloseAlert);
		}
	}

	private void CloseAlert(AlertPopupViewController alert)
	{
		alert.Hide();
		if (openPopups.Contains(alert))
			openPopups.Remove(alert);
	}
}
