/*
 * Runs the reward reveal on the win battle screen. Start finds the child widgets, hooks up the tap
 * and continue buttons, and loads flash icons into a shared list. ShowRewardRoulette activates the
 * view and starts a coroutine that, for each reward, cycles those icons until the player taps,
 * slows to a stop, then shows the reward's icon, name and type. The tap handler sets a flag that
 * the coroutine polls. After the last reward the continue button appears and loads the main menu
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
This class does the spin roulette item for the win battle screen
*/
public class BattleRewardViewController : FENRIREX.ViewController 
{
	/// <summary>
	/// Each field is shown as it stands: name and type go to their labels, and icon is an asset
	/// name under "Icons/". A null icon leaves the reward texture empty.
	/// </summary>
	public class RewardDescription
	{
		public string name;
		public string type;
		public string icon;
	}
	
	UISprite continueButton;
	UILabel	rewardMessageLabel;
	UILabel tapMessageLabel;
	UILabel rewardNameLabel;
	UILabel rewardTypeLabel;
	UITexture rewardTexture;
	List<Texture> flashIconTextures = new List<Texture>();
	/// <summary>
	/// Set by the tap button and read by the spin loop. It is cleared before each reward's spin, so
	/// a tap during the previous reveal does not skip the next spin.
	/// </summary>
	bool tapped = false;
	
	// Use this for initialization
	IEnumerator Start () 
	{
		continueButton = gameObject.GetChild("Continue_Btn").GetComponent<UISprite>();
		rewardMessageLabel = gameObject.GetChild("ShowContents_Label").GetComponent<UILabel>();
		tapMessageLabel = gameObject.GetChild("TapToStop_Label").GetComponent<UILabel>();
		rewardNameLabel = gameObject.GetChild("RewardName_Label").GetComponent<UILabel>();
		rewardTypeLabel = gameObject.GetChild("RewardType_Label").GetComponent<UILabel>();
		rewardTexture = gameObject.GetChild("Reward_Texture").GetComponent<UITexture>();
		
		gameObject.AddEventDelegate("Button", btn_tap_OnClick);
		gameObject.AddEventDelegate("Continue_Btn", btn_continue_OnClick);
			
		rewardMessageLabel.gameObject.SetActive(false);
		tapMessageLabel.gameObject.SetActive(false);
		continueButton.gameObject.SetActive(false);
		
		// These fixed icons are always in the spin, and one icon is added for each mission prize.
		List<string> flashIcons = new List<string>(){"flash_icon_arm1", "flash_icon_arm2", "flash_icon_arm3", "flash_icon_arm4", "flash_icon_body1", "flash_icon_body2", "Complete_CoreParts", "Complete_ArmParts", 
													 "Complete_BodyParts", "Complete_SpecialParts"}; 
		foreach(PrizeItemInfoDTO prizeItem in MissionData.Current.Prizes.Items)
		{
			RobotPartInfoDTO partDTO = Singleton<GameDataController>.Instance.PartsDataControler.FindPartListByType(PartsDataController.PartsType.PT_None).FindLast(x => x.DataKey == prizeItem.ItemID);
			// For example, a WhereToUse of "arm" and a ClassID of 2 give "flash_icon_arm2".
			string iconName = "flash_icon_" + partDTO.WhereToUse + (int)partDTO.ClassID;
			flashIcons.Add(iconName);
		}


		// Icons load one after another and are appended in order. The roulette may already be
		// cycling the list while it is still growing.
		foreach(string icon in flashIcons)
		{
			yield return Singleton<AssetBundles>.Instance.LoadAsset(icon, "Icons/", true, (asset) => {
				flashIconTextures.Add(asset as Texture);
			});
		}
	}
	
	public void ShowRewardRoulette(List<RewardDescription> rewards, bool battleWon)
	{
		gameObject.SetActive(true);
		StartCoroutine(StartRewardRoulette_Coroutine(rewards, battleWon));
	}
	
	IEnumerator StartRewardRoulette_Coroutine(List<RewardDescription> rewards, bool battleWon)
	{
		// Shown while inactive, the view runs Start only now: wait for its parts and first icon.
		while(flashIconTextures.Count == 0)
		{
			yield return null;
		}
		
		foreach(RewardDescription reward in rewards)
		{
			// After a lost battle the spin is skipped and each reward is revealed at once.
			if(battleWon)
			{
				float flashDuration = 0.05f;
				rewardMessageLabel.gameObject.SetActive(false);
				tapMessageLabel.gameObject.SetActive(true);
				rewardNameLabel.gameObject.SetActive(false);
				rewardTypeLabel.gameObject.SetActive(false);
				tapped = false;
				int textureIndex = 0;
				
				// Swap icons until click
				while(!tapped)
				{	
					// Go forward the textureList
					textureIndex = (textureIndex + 1) % flashIconTextures.Count;
					// The index is taken modulo the current count, so icons loaded mid-spin join
					// the cycle. The first icon shown is index 1 when more than one icon is
					// loaded.
					rewardTexture.mainTexture = flashIconTextures[textureIndex];
					AudioController.Play("AwardsScreenRoll");
					yield return new WaitForSeconds(flashDuration);
				}
				
				// 5 more flash textures
				for(int i = 0; i < 5; i++)
				{
					// Go forward the textureList
					textureIndex = (textureIndex + 1) % flashIconTextures.Count;
					rewardTexture.mainTexture = flashIconTextures[textureIndex];
					AudioController.Play("AwardsScreenRoll");
					yield return new WaitForSeconds(flashDuration);
					// The waits run 0.05, 0.06, 0.072, 0.0864 and 0.10368 seconds, about 0.37
					// seconds in all, so the spin visibly slows.
					flashDuration *= 1.2f;
				}		
				
			}
			
			// Reset the texture
			rewardTexture.mainTexture = null;
			
			// Now assign the icon
			if(reward.icon != null)
			{
				// The coroutine waits for the load. Until the callback sets the texture, the slot
				// stays blank rather than showing the last flash icon.
				yield return Singleton<AssetBundles>.Instance.LoadAsset(reward.icon, "Icons/", true, (asset) => {
					rewardTexture.mainTexture = asset as Texture;
				});
			}
			
			// Edit texts
			AudioController.Play("AwardsScreenSnap");
			rewardNameLabel.text = reward.name;
			rewardTypeLabel.text = reward.type;
			
			rewardNameLabel.gameObject.SetActive(true);
			rewardTypeLabel.gameObject.SetActive(true);
			rewardMessageLabel.gameObject.SetActive(true);
			tapMessageLabel.gameObject.SetActive(false);
						
			// Show for three seconds
			yield return new WaitForSeconds(3.0f);
		}
		
		// oh it ended show the continue button
		rewardMessageLabel.gameObject.SetActive(false);
		tapMessageLabel.gameObject.SetActive(false);
		// Only the continue button leads on from here, and it loads the main menu scene.
		continueButton.gameObject.SetActive(true);
	}
	
	private void btn_tap_OnClick()
	{
		tapped = true;
	}
	
	private void btn_continue_OnClick()
	{
	    Application.LoadLevel("MainMenuLoadingScene");
	}

}
