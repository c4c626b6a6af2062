/*
 * Shows one or more prize rewards in a popup, optionally after a spinning icon roulette that the
 * player stops by tapping. Start finds the popup's widgets and loads the flash icon textures.
 * ShowRewardRoulette sets the win or lose header, stores the continue callback and starts a
 * coroutine that shows the rewards in list order. The tap handler sets a flag that the spin loop
 * polls, and the continue button appears after the last reward. BuildRewardDescriptions turns
 * prize IDs from the game info into the display records the roulette uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RouletteRewardViewController : FENRIREX.ViewController
{
	/// <summary>
	/// Display record for one reward. name and type fill the two labels, and icon, when not null,
	/// is loaded from the Icons/ asset folder. itemID is filled only for winner rewards.
	/// </summary>
	public class RewardDescription
	{
		public string itemID;
		public string name;
		public string type;
		public string icon;
	}
	
	private const string messageKeyWon = "ROULETTE-1";
	private const string messageKeyLost = "ROULETTE-2";
	
	private UIPanel pinkButton = null;
	private UIPanel rewardPopup = null;
	private UISprite continueButton = null;
	private UILabel rewardMessageLabel = null;
	private UILabel tapMessageLabel = null;
	private UILabel rewardNameLabel = null;
	private UILabel rewardTypeLabel = null;
	private UITexture rewardTexture = null;
	
	/// <summary>
	/// Set by btn_tap_OnClick and polled by the spin loop. It is cleared before each animated
	/// reward, so every reward needs its own tap.
	/// </summary>
	private bool tapped = false;
	/// <summary>
	/// Callback passed to ShowRewardRoulette and run by the continue button; pressing continue does
	/// nothing while it is null.
	/// </summary>
	private Action continueCallback;
	/// <summary>
	/// Filled asynchronously by Start in list order. The spin loop indexes it modulo its count, so
	/// it needs at least one texture before an animated roulette begins.
	/// </summary>
	private List<Texture> flashIconTextures = new List<Texture>();
	
	/// <summary>
	/// Finds its parts and loads the flash icons, as BattleRewardViewController, the wheel it
	/// replaces, does.
	/// </summary>
	IEnumerator Start()
	{
		pinkButton = FindChildWithName<UIPanel>("btn_tap");
		rewardPopup = FindChildWithName<UIPanel>("reward_popup");
		continueButton = FindChildWithName<UISprite>("btn_continue");
		rewardMessageLabel = FindChildWithName<UILabel>("ShowContents_Label");
		tapMessageLabel = FindChildWithName<UILabel>("TapToStop_Label");
		rewardNameLabel = FindChildWithName<UILabel>("RewardName_Label");
		rewardTypeLabel = FindChildWithName<UILabel>("RewardType_Label");
		rewardTexture = FindChildWithName<UITexture>("Reward_Texture");
		// Continue stays hidden until the coroutine has shown every reward.
		continueButton.gameObject.SetActive(false);
		
		List<string> flashIcons = new List<string>(){"flash_icon_arm1", "flash_icon_arm2", "flash_icon_arm3", "flash_icon_arm4", "flash_icon_body1", "flash_icon_body2", "Complete_CoreParts", "Complete_ArmParts", 
													 "Complete_BodyParts", "Complete_SpecialParts"}; 
		foreach(string icon in flashIcons)
		{
			// Each load is awaited before the next one starts, so textures are appended in the
			// list's order.
			yield return Singleton<AssetBundles>.Instance.LoadAsset(icon, "Icons/", true, (asset) => {
				flashIconTextures.Add(asset as Texture);
			});
		}
	}
	
	public void ShowRewardRoulette(List<RewardDescription> rewards, bool animateRoulette, Action callback)
	{
		MessagesInfoDTO message = null;
		
		// animateRoulette also picks the header: the ROULETTE-1 message when spinning, ROULETTE-2
		// otherwise. If no message has that key, the header labels keep their current text.
		if (animateRoulette) {
			message = Singleton<GameParameters>.Instance.GameInfo.Messages.Find(m => m.Key == messageKeyWon);
		}else{
			message = Singleton<GameParameters>.Instance.GameInfo.Messages.Find(m => m.Key == messageKeyLost);
		}
		
		if (message != null) {
			UILabel winLoseSublineLabel = FindChildWithName<UILabel> ("lbl_win_lose_subline");
			UILabel winLoseLabel = FindChildWithName<UILabel> ("lbl_win_lose");
			winLoseSublineLabel.text = message.Messages;
			winLoseLabel.text = message.AlertTitle;
		}
	
		continueCallback = callback;
		
		pinkButton.gameObject.SetActive(true);
		rewardPopup.gameObject.SetActive(true);
		
		StartCoroutine(StartRewardRoulette_Coroutine(rewards, animateRoulette));
	}
	
	IEnumerator StartRewardRoulette_Coroutine(List<RewardDescription> rewards, bool animateRoulette)
	{
		foreach (RewardDescription reward in rewards) {
			if (animateRoulette) {
				float flashDuration = 0.05f;
			
				rewardMessageLabel.gameObject.SetActive(false);
				tapMessageLabel.gameObject.SetActive(true);
				
				rewardNameLabel.gameObject.SetActive(false);
				rewardTypeLabel.gameObject.SetActive(false);
				
				tapped = false;
				
				// The index is advanced before each frame, so the first icon shown is index 1.
				// With ten textures the cycle runs 1 to 9, then 0, 1 and so on.
				int textureIndex = 0;
				
				// Shows one icon every 0.05 s until the tap flag is set, and plays the roll sound
				// on every frame.
				while(!tapped){
					textureIndex = (textureIndex + 1) % flashIconTextures.Count;
					
					rewardTexture.mainTexture = flashIconTextures[textureIndex];
					AudioController.Play("AwardsScreenRoll");
					yield return new WaitForSeconds(flashDuration);
				}
				
			
				AudioController.Play("Btn_Forward");
			
				// After the tap, five more icons show, and each wait is 1.2 times the last: 0.05,
				// 0.06, 0.072, 0.0864 and about 0.104 s. That is about 0.37 s of slowdown in all.
				for (int i = 0; i < 5; ++i) {
					textureIndex = (textureIndex + 1) % flashIconTextures.Count;
					rewardTexture.mainTexture = flashIconTextures[textureIndex];
					AudioController.Play("AwardsScreenRoll");
					yield return new WaitForSeconds(flashDuration);
					flashDuration *= 1.2f;
				}
			}
			
			// Cleared first so neither the last spin icon nor the previous reward's icon stays on
			// screen. With a null icon the texture stays empty.
			rewardTexture.mainTexture = null;
			
			if (reward.icon != null) {
				// The reveal waits for the icon load, so the snap sound and labels come only after
				// the texture is set.
				yield return Singleton<AssetBundles>.Instance.LoadAsset(reward.icon, "Icons/", true, asset => {
					rewardTexture.mainTexture = asset as Texture;
				});
			}

			AudioController.Play("AwardsScreenSnap");
			
			rewardNameLabel.text = reward.name;
			rewardTypeLabel.text = reward.type;
			
			rewardNameLabel.gameObject.SetActive(true);
			rewardTypeLabel.gameObject.SetActive(true);
			
			rewardMessageLabel.gameObject.SetActive(true);
			tapMessageLabel.gameObject.SetActive(false);
			
			// Each reward stays on screen for three seconds before the next one starts.
			yield return new WaitForSeconds(3.0f);
		}
		
		// After the last reward both prompt labels are hidden and continue appears. With an empty
		// list this happens at once.
		rewardMessageLabel.gameObject.SetActive(false);
		tapMessageLabel.gameObject.SetActive(false);
		
		continueButton.gameObject.SetActive(true);
	}
	
	void btn_tap_OnClick()
	{
		tapped = true;
	}
	
	void btn_continue_OnClick()
	{
		if (continueCallback != null) {
			AudioController.Play("Btn_Forward");
			continueCallback();
		}
	}
	
	/// <summary>
	/// Return-to-main-menu action with the Action signature that ShowRewardRoulette takes as its
	/// callback.
	/// </summary>
	public static void DefaultRouletteCallback()
	{
		Application.LoadLevel("MainMenuLoadingScene");
	}
	
	/// <summary>
	/// A loser gets exactly one soft-currency reward sized by BattleLoseSoftCurrency, and itemIds
	/// is not read. For a winner, each ID is looked up in PrizeItems. IDs with no prize entry, or
	/// whose circuit board or robot part entry is missing, are logged and left out, so the result
	/// can be shorter than itemIds.
	/// </summary>
	public static List<RewardDescription> BuildRewardDescriptions(bool isWinner, List<string> itemIds)
	{
		List<RewardDescription> rewardDescriptions = new List<RewardDescription>();
		
		GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;
		
		if (isWinner == false) {
			RewardDescription reward = new RewardDescription();
			reward.type = "Nuts and Bolts";
			reward.name = "Amount: " + Singleton<GameParameters>.Instance.GameInfo.BattleLoseSoftCurrency.ToString();
			reward.icon = "NutsBolts";
			rewardDescriptions.Add(reward);
		}
		else{
			foreach(string itemId in itemIds) {
				PrizeItemInfoDTO prizeItemInfo = gameInfo.PrizeItems.FirstOrDefault(pi => pi.ID == itemId);
				
				if(prizeItemInfo == null) {
					Debug.Log("Error, prizeItem id could not be found");
					continue;
				}
				
				RewardDescription reward = new RewardDescription();
				reward.itemID = prizeItemInfo.ItemID;
				
				
				// Count-style types put the amount in the name, such as "Amount: 50" for a prize
				// amount of 50. An ItemType that matches no branch is still added, with null type
				// and name.
				if (prizeItemInfo.ItemType == "gachacoupons") {
					reward.type = "Gacha coupon";
					reward.name = "Amount: " + prizeItemInfo.Amount.ToString();
				} else if (prizeItemInfo.ItemType == "circuitboard") {
					
					// Circuit boards are matched on their ID and robot parts, further down, on
					// DataKey; both are compared against the prize's ItemID.
					CircuitBoardInfoDTO circuitBoardInfoDTO = gameInfo.CircuitBoards.FirstOrDefault( cb => cb.ID == prizeItemInfo.ItemID);
					
					if (circuitBoardInfoDTO != null) {
						reward.type = "Circuit board";
						reward.name = circuitBoardInfoDTO.Name;
						reward.icon = circuitBoardInfoDTO.AssetIdentifier + "_icon";
					} else {
						Debug.Log("Circuitboard id not found");
						continue;
					}
				} else if (prizeItemInfo.ItemType == "jumpercable") {
					reward.type = "Jumper cable";
					reward.name = "Amount: " + prizeItemInfo.Amount.ToString();
				} else if (prizeItemInfo.ItemType == "trophies") {
					reward.type = "Trophies";
					reward.name = "Amount: " + prizeItemInfo.Amount.ToString();
				} else if (prizeItemInfo.ItemType == "softcurrency") {
					reward.type = "Nuts and bolts";
					reward.name = "Amount: " + prizeItemInfo.Amount.ToString();
				} else if (prizeItemInfo.ItemType == "xp") {
					reward.type = "XP";
					reward.name = "Amount: " + prizeItemInfo.Amount.ToString();
				} else if (prizeItemInfo.ItemType == "batteries") {
					reward.type = "Batteries";
					reward.name = "Amount: " + prizeItemInfo.Amount.ToString();
				} else if (prizeItemInfo.ItemType == "part") {
					// This is how the part scene find part id vs info dto
					RobotPartInfoDTO robotPartInfoDTO = gameInfo.RobotParts.FirstOrDefault( rp => rp.DataKey == prizeItemInfo.ItemID);
					
					if (robotPartInfoDTO != null) {
						reward.type = "Robot Part";
						reward.name = robotPartInfoDTO.Name;;
						// The icon name joins asset identifier, part type and a suffix: identifier
						// X with type arm gives X_arm_icon.
						reward.icon = robotPartInfoDTO.AssetIdentifier + "_" + robotPartInfoDTO.Type + "_icon";
					} else {
						Debug.Log("RobotPart id not found");
						continue;
					}
				} 
				
				// Only circuit boards and parts build an icon name. Every other type falls back to
				// the prize's own icon identifier, if it has one.
				if (string.IsNullOrEmpty(reward.icon) && !string.IsNullOrEmpty(prizeItemInfo.IconAssetIdentifier)) {
					reward.icon = prizeItemInfo.IconAssetIdentifier;
				}
				
				rewardDescriptions.Add(reward);
			}
		}
		
		return rewardDescriptions;
	}
}
