/*
 * Shows the cumulative-login milestones as a horizontal list and animates the milestone reached
 * today. LoadData copies and sorts the milestones, sets the "more logins" label, clears priceItem
 * and rebuilds the list. As rows are built, CellForRowAtIndex fills in each cell's icon, rarity
 * and amount, records the last passed, new and next cells, and picks the milestone equal to the
 * login count as priceItem, logging it to analytics. ScrollToCurrent only scrolls. StartAnimation
 * runs ShowNewItem, which reveals the prize and raises CumulativeBonusDone. Loaded icons are
 * reference-counted and released together by Unload.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FENRIREX;

public class CumulativeBonusViewController : HorizontalListViewController<CumulativeBonusListViewCell>
{
	/// <summary>
	/// Raised on every exit of ShowNewItem: no prize today, an unparsable cell name, or after the
	/// snap effect.
	/// </summary>
	public event System.Action CumulativeBonusDone;

	private int cumulativeLogins;
	private List<LoginMilestoneInfoDTO> cumulativeData = new List<LoginMilestoneInfoDTO>();
	private List<RobotPart> receivedParts = new List<RobotPart>();
	/// <summary>
	/// Used as data keys: RotateTextures looks up parts and circuit boards by these entries, and
	/// the received circuit board by the first one.
	/// </summary>
	private List<string> receivedCircuitBoardsDateKeys = new List<string>();
	private List<string> milestonePartsPoolDateKeys = new List<string>();
	private List<GachaPoolInfoDTO> gachaPools = new List<GachaPoolInfoDTO>();

	private AssetReferenceCounterUtil assetReferenceCounter = new AssetReferenceCounterUtil();
	
	private CumulativeBonusListViewCell currentCell;
	private CumulativeBonusListViewCell newCell;
	private CumulativeBonusListViewCell nextCell;
	/// <summary>
	/// The milestone whose login count equals cumulativeLogins. It is cleared in LoadData and set
	/// while rows are built; ShowNewItem only animates when it is set.
	/// </summary>
	private LoginMilestoneInfoDTO priceItem;
	/// <summary>
	/// Set by RotateTextures to the received part or board icon, and put back on the cell after the
	/// pool icons stop cycling.
	/// </summary>
	private Texture receivedIcon;

	public override void Start()
	{
		listView = FindChildWithName<ListView>("tbl_milestone");
		base.Start();
		
		listView.cellOffset = new Vector2(0f, -129.5f);
	}

	public void LoadData(LoginPriceAwardsDTO loginPriceAwardsDTO)
	{
		cumulativeLogins = loginPriceAwardsDTO.MilestoneNumberOfLogins;
		cumulativeData.Clear();
		cumulativeData.AddRange(loginPriceAwardsDTO.LoginMilestoneInfoList);
		// Sorted ascending so that GetCurrentReward starts from the lowest milestone,
		// GetNextReward's index+1 is the next one, and row order follows login count.
		cumulativeData.Sort((x,y)=> x.NumberOfLogins.CompareTo(y.NumberOfLogins));
		receivedParts.Clear();
		receivedParts.AddRange(loginPriceAwardsDTO.MilestoneParts);
		this.milestonePartsPoolDateKeys.Clear();
		this.milestonePartsPoolDateKeys.AddRange(loginPriceAwardsDTO.MilestonePartsPoolDateKeys);
		this.gachaPools.Clear();
		this.gachaPools.AddRange(loginPriceAwardsDTO.LoginGachaPool);
		this.receivedCircuitBoardsDateKeys.Clear();
		this.receivedCircuitBoardsDateKeys.AddRange(loginPriceAwardsDTO.MilestoneCircuitBoardsDateKeys);

		UILabel lblLoginAmount = FindChildWithName<UILabel>("lbl_login_amount");
		if (lblLoginAmount != null)
		{
			// With milestones 5, 10 and 20, at 12 logins the next reward is 20, so the label shows
			// 8. At 25 logins it clamps to 20 and the negative 5 is raised to 0. At 3 logins it
			// shows 2.
			var reward = GetNextReward();
			int moreLogins = reward.NumberOfLogins - cumulativeLogins;
			moreLogins = moreLogins < 0 ? 0 : moreLogins;
			lblLoginAmount.text = moreLogins.ToString();
			
			if (moreLogins == 1){
				UILabel lblMoreLogins = FindChildWithName<UILabel>("lbl_more_logins");
				if (lblMoreLogins != null) lblMoreLogins.text = "MORE LOGIN";
			}
		}

		// Cleared before UpdateList so building the rows can pick it again. StartAnimation
		// therefore has to run after the rows are built.
		priceItem = null;

		float padding = 720.0f / Screen.height * ((Screen.width - CellPrefab.width) / 2.0f);
		PaddingOffset = padding / 2f;
		if (listView != null) listView.UpdateList();

		HandleLoginMilestoneAchievement();
	}

	public void Unload()
	{
		this.assetReferenceCounter.ReleaseAllCountedAssetReference();		
	}
	
	private void HandleLoginMilestoneAchievement()
	{
		// Fires only when the total is exactly 30.
		if(cumulativeLogins == 30) {AchievementsUtil.AwardAchievement("CUMULATIVE_LOGIN_ACHIEVEMENT_ID");}
	}
	
	public void ScrollToCurrent()
	{
		// Unlike the consecutive view, this only scrolls; the reveal animation is started
		// separately by StartAnimation.
		if(currentCell == null) 
		{
			ScrollToIndex(-1, true, true);
		} 
		else 
		{
			int index = -1;
			int.TryParse( currentCell.name, out index );
			index -= 2;
			ScrollToIndex(index, true, true);
		}
	}

	public void StartAnimation()
	{
		StartCoroutine(ShowNewItem());
	}
	
	override protected int NumberOfRowsForListView(ListView listView)
	{
		// Row 0 and row Count+1 are padding cells, so data row i maps to cumulativeData[i-1].
		return cumulativeData.Count + 2;
	}
	
	override protected Vector2 SizeForCell(ListView listView, int index)
	{
		Vector2 cellSize = base.SizeForCell(listView, index);
		
		if (index == 0 || index > cumulativeData.Count)
		{
			var padding = 720.0f / Screen.height * ((Screen.width - CellPrefab.width) / 2.0f);
			cellSize.x = padding;
		}

		return cellSize;
	}

	override protected ListViewCell CellForRowAtIndex(ListView listView, int index)
	{
		if (index == 0 || index > cumulativeData.Count)
		{
			float padding = 720.0f / Screen.height * ((Screen.width - CellPrefab.width) / 2.0f);
			
			return CreatePaddingCell(index, padding);
		}
		
		var item = cumulativeData[index-1];

		CumulativeBonusListViewCell cell = listView.DequeueOrCreateListViewCell(CellPrefab) as CumulativeBonusListViewCell;
		cell.name = index.ToString();

		cell.LoginAmount = item.NumberOfLogins + " LOGINS";
		// Cells are dequeued and reused, so the fields a row may leave unset are reset first.
		cell.RarityEnabled = false;
		cell.RarityValue = 0;
		cell.GenericAmount = 0;
		cell.NextEnabled = false;
		// A milestone counts as passed only when strictly below the login count; the milestone
		// equal to it is revealed by ShowNewItem.
		cell.IsActive = item.NumberOfLogins < cumulativeLogins;

		// Icon loads asynchronously; a reused cell can still be given this texture by a load
		// started for an earlier row. A collected part's icon, loaded below, is not replaced by it.
		bool showsPartIcon = false;
		Singleton<AssetBundles>.Instance.LoadAsset(item.IconAssetIdentifier, "Icons/", true, (asset) => 
		{
			this.assetReferenceCounter.IncreaseReference(item.IconAssetIdentifier, 1);
			Texture itemIcon = asset as Texture;
			if (!showsPartIcon) cell.IconTexture = itemIcon;
		});

		// A part milestone shows its rarity, and once passed it shows the part's own icon instead
		// of the generic milestone icon.
		if (item.ItemType == "part") 
		{
			RobotPartInfoDTO partInfo = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(p => p.DataKey == item.ItemID);
			if (partInfo != null)
			{
				cell.RarityEnabled = true;
				cell.RarityValue = partInfo.Rarity;
				if (cell.IsActive)
				{
					showsPartIcon = true;
					Singleton<AssetBundles>.Instance.LoadAsset(partInfo.AssetIdentifier + "_" + partInfo.Type + "_icon", "Icons/", true, (asset) => 
					{
						this.assetReferenceCounter.IncreaseReference(partInfo.AssetIdentifier + "_" + partInfo.Type + "_icon", 1);
						Texture icon = asset as Texture;
						cell.IconTexture = icon;
					});
				}
			}
		} 
		else if (item.ItemType == "pool")
		{
			// A pool shows the highest rarity it can give; an unknown pool identifier leaves
			// rarity off.
			GachaPoolInfoDTO gachaPoolInfo = this.gachaPools.Find(p => p.PoolIdentifier == item.ItemID);
			if (gachaPoolInfo != null)
			{
				cell.RarityEnabled = true;
				cell.RarityValue = gachaPoolInfo.MaxRarity;
			}
		}
		else 
		{
			cell.RarityEnabled = false;
			cell.RarityValue = 0;
			// Only these types show an amount; any other type keeps GenericAmount at 0.
			switch(item.ItemType)
			{
			case "softcurrency":
			case "trophies":
			case "xp":
			case "jumpercable":
			case "batteries":
			case "gears":
				cell.GenericAmount = item.Amount;
				break;
			}
		}

		// With milestones 5, 10 and 20 at 10 logins, row 5 is passed and becomes currentCell, row
		// 10 becomes newCell with NextEnabled, and row 20 becomes nextCell. At 12 logins row 20 is
		// newCell, but priceItem stays null, so nothing is animated.
		if(cell.IsActive) currentCell = cell;
		else if (newCell == null && item.NumberOfLogins >= cumulativeLogins )
		{
			cell.NextEnabled = true;
			newCell = cell;
		} 
		else if (nextCell == null && item.NumberOfLogins >= cumulativeLogins)
		{
			nextCell = cell;
		}
		
		// Because priceItem is cleared only in LoadData, rebuilding the same row does not log the
		// prize again.
		if (priceItem == null && item.NumberOfLogins == cumulativeLogins)
		{
			priceItem = item;
			Singleton<FlurryController>.Instance.CumulativeLoginPrize(priceItem, cumulativeLogins);
		}

		return cell;
	}
	
	LoginMilestoneInfoDTO GetCurrentReward()
	{
		// Starts from the lowest milestone and keeps the highest one not above the login count.
		// With 5, 10 and 20, 12 logins gives 10. At 3 logins the lowest milestone, 5, is returned
		// even though it is not yet reached.
		LoginMilestoneInfoDTO reward = null;
		foreach (var milestone in cumulativeData)
		{
			if (reward == null)
			{
				reward = milestone;
			}
			else 
			{
				if (milestone.NumberOfLogins <= cumulativeLogins && milestone.NumberOfLogins > reward.NumberOfLogins)
				{
					reward = milestone;
				}
			}
		}
		return reward;
	}
	
	LoginMilestoneInfoDTO GetNextReward()
	{
		// A current reward above the login count means none is reached yet, so it is also the next
		// one. Otherwise the following milestone is taken, clamped to the last one.
		LoginMilestoneInfoDTO current = GetCurrentReward();
		if(current.NumberOfLogins > cumulativeLogins)
			return current;
		else
		{
			int currenIndex = cumulativeData.IndexOf(current);
			int nextIndex = Mathf.Min(currenIndex+1, cumulativeData.Count-1);
			return cumulativeData[nextIndex];
		}
	}

	/// <summary>
	/// Collects part icons and circuit board icons for the same date keys, shows the actual
	/// received item while loading, then cycles until the coroutine is stopped; with no icon
	/// collected it ends on the received item.
	/// </summary>
	private IEnumerator RotateTextures(CumulativeBonusListViewCell poolCell)
	{		
		List<Texture> icons = new List<Texture>();

		// Part icons for every key come first, then circuit board icons for the same keys; a key
		// that matches neither is skipped.
		foreach(string dataKey in this.milestonePartsPoolDateKeys)
		{
			RobotPartInfoDTO partInfo = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(p => p.DataKey == dataKey);
			if(partInfo != null)
			{
				yield return Singleton<AssetBundles>.Instance.LoadAsset(partInfo.AssetIdentifier + "_" + partInfo.Type + "_icon", "Icons/", true, (asset) =>
				{
					this.assetReferenceCounter.IncreaseReference(partInfo.AssetIdentifier + "_" + partInfo.Type + "_icon", 1);
					Texture icon = asset as Texture;
					icons.Add(icon);
				});
			}
		}
		
		foreach(string dataKey in this.milestonePartsPoolDateKeys)
		{
			CircuitBoardInfoDTO boardInfo = Singleton<GameParameters>.Instance.GameInfo.CircuitBoards.Find( c => c.DataKey == dataKey );
			if(boardInfo != null)
			{
				yield return Singleton<AssetBundles>.Instance.LoadAsset(boardInfo.AssetIdentifier + "_icon", "Icons/", true, (asset) =>
				{
					this.assetReferenceCounter.IncreaseReference(boardInfo.AssetIdentifier + "_icon", 1);
					Texture icon = asset as Texture;
					icons.Add(icon);
				});
			}
		}
		
		if (this.receivedParts.Count > 0)
		{
			RobotPartInfoDTO receivedPartInfo = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(p => p.ID == this.receivedParts[0].RobotPartInfoID);
			if (receivedPartInfo != null)
			{
				yield return Singleton<AssetBundles>.Instance.LoadAsset(receivedPartInfo.AssetIdentifier + "_" + receivedPartInfo.Type + "_icon", "Icons/", true, (asset) =>
				{
					this.assetReferenceCounter.IncreaseReference(receivedPartInfo.AssetIdentifier + "_" + receivedPartInfo.Type + "_icon", 1);
					Texture icon = asset as Texture;
					poolCell.IconTexture = receivedIcon = icon;
				});
			}
		}
		
		// Loaded after the received part, so when both exist the board's icon is the one kept in
		// receivedIcon.
		if (this.receivedCircuitBoardsDateKeys.Count > 0)
		{
			CircuitBoardInfoDTO receivedBoardInfo = Singleton<GameParameters>.Instance.GameInfo.CircuitBoards.Find( c => c.DataKey == this.receivedCircuitBoardsDateKeys[0] );
			if(receivedBoardInfo != null)
			{
				yield return Singleton<AssetBundles>.Instance.LoadAsset(receivedBoardInfo.AssetIdentifier + "_icon", "Icons/", true, (asset) =>
				{
					this.assetReferenceCounter.IncreaseReference(receivedBoardInfo.AssetIdentifier + "_icon", 1);
					Texture icon = asset as Texture;
					poolCell.IconTexture = receivedIcon = icon;
				});
			}
		}
		
		// Ping-pongs through the icons every 0.25 s until ShowNewItem stops the coroutine; the
		// loop is skipped when no icon was collected.
		while(icons.Count > 0)
		{
			foreach (var icon in icons)
			{
				poolCell.IconTexture = icon;
				yield return new WaitForSeconds(0.25f);
			}
			
			foreach (var icon in Enumerable.Reverse(icons))
			{
				poolCell.IconTexture = icon;
				yield return new WaitForSeconds(0.25f);
			}
		}
	}

	private IEnumerator ShowNewItem()
	{
		if(priceItem == null) 
		{
			if ( CumulativeBonusDone != null ) CumulativeBonusDone();
			yield break;
		}
		
		int index = -1;

		// The cell name holds its row index, set in CellForRowAtIndex; if it cannot be parsed, the
		// animation ends without revealing anything.
		if(!int.TryParse( newCell.name, out index ))
		{
			if (CumulativeBonusDone != null) CumulativeBonusDone();
			yield break;
		}
		
		index -= 2;

		// Not yielded on; the fixed 1 s wait gives the scroll time before the new cell is marked
		// claimed.
		ScrollToIndex(index, 1f, true, null);
		yield return new WaitForSeconds(1f);

		newCell.IsActive = true;
		newCell.NextEnabled = false;
		
		if(nextCell != null) nextCell.NextEnabled = true;

		// Part prizes get the part's icon swapped in. Pool prizes cycle the pool's icons for 3 s
		// and then settle on the received item. Gears prizes ask the status bar to refresh its
		// gear count.
		if(priceItem.ItemType == "part") 
		{
			RobotPartInfoDTO partInfo = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(p => p.DataKey == priceItem.ItemID);
			if (partInfo != null)
			{
				yield return Singleton<AssetBundles>.Instance.LoadAsset(partInfo.AssetIdentifier + "_" + partInfo.Type + "_icon", "Icons/", true, (asset) => 
				{
					this.assetReferenceCounter.IncreaseReference(partInfo.AssetIdentifier + "_" + partInfo.Type + "_icon", 1);
					Texture icon = asset as Texture;
					newCell.IconTexture = icon;
				});
			}
		} 
		else if (priceItem.ItemType == "pool")
		{
			GachaPoolInfoDTO gachaPoolInfo = gachaPools.Find(p => p.PoolIdentifier == priceItem.ItemID);
			if (gachaPoolInfo != null)
			{
				// Started by name so the cycling can be stopped, leaving the received item shown.
				StartCoroutine("RotateTextures", newCell);
				yield return new WaitForSeconds(3f);
				StopCoroutine("RotateTextures");
				newCell.IconTexture = receivedIcon;
			}
		}
		else if(priceItem.ItemType == "gears")
		{
			NotificationCenter.PostNotification("NotificationStatusBarUpdateGears", null);
		}

		newCell.PlayBorderPartical();
		AudioController.Play("AwardsScreenSnap");

		// Tell any observers that the animation finished
		if (CumulativeBonusDone != null) CumulativeBonusDone();
	}
}
