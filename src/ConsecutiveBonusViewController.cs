/*
 * Shows the consecutive-login rewards as a horizontal list and animates the day just earned.
 * LoadData copies the given lists, logs the earned reward to analytics, sets the day labels and
 * rebuilds the list. While rows are built, CellForRowAtIndex records three cells: the last passed
 * day, the newly earned day and the day after it. ScrollToCurrent then runs ShowNewItem, which
 * scrolls to those cells, marks the new day claimed, cycles prize icons for a day without nuts and
 * bolts, and raises ConsecutiveBonusDone. Loaded icons are reference-counted and released together
 * by Unload.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FENRIREX;

public class ConsecutiveBonusViewController : HorizontalListViewController<ConsecutiveBonusListViewCell>
{
	/// <summary>
	/// Raised on every path through ShowNewItem, both when there is no new cell and after the snap
	/// effect.
	/// </summary>
	public event System.Action ConsecutiveBonusDone;

	private List<LoginConsecutiveInfoDTO> consecutiveData = new List<LoginConsecutiveInfoDTO>();
	private List<string> consecutiveIcons = new List<string>();
	private List<RobotPart> receivedParts = new List<RobotPart>();
	
	private int consecutiveLogins;
	/// <summary>
	/// Only read for analytics in LoadData; the list cells themselves never use it.
	/// </summary>
	private PrizeItemInfoDTO awaredPriceItemInfo;
	/// <summary>
	/// Set by RotateTextures once the received part's icon loads, and put back on the cell when
	/// ShowNewItem stops the cycling.
	/// </summary>
	private Texture receivedPartIcon;
	private AssetReferenceCounterUtil assetReferenceCounter = new AssetReferenceCounterUtil();

	/// <summary>
	/// Filled in by CellForRowAtIndex as rows are built and read by ShowNewItem; each cell's name
	/// holds its row index.
	/// </summary>
	private ConsecutiveBonusListViewCell currentCell;
	private ConsecutiveBonusListViewCell newCell;
	private ConsecutiveBonusListViewCell nextCell;

	public override void Start()
	{	
		listView = FindChildWithName<ListView>("tbl_daily");
		base.Start();
		
		listView.cellOffset = new Vector2(0f, -139.5f);
	}
	
	public void LoadData(int consecutiveLogins, List<LoginConsecutiveInfoDTO> consecutiveData,
		                 List<RobotPart> receivedParts, List<string> consecutiveIcons,
		                 PrizeItemInfoDTO awaredPriceItemInfo)
	{
		this.consecutiveLogins = consecutiveLogins;
		this.consecutiveData.Clear();
		this.consecutiveData.AddRange(consecutiveData);
		this.receivedParts.Clear();
		this.receivedParts.AddRange(receivedParts);
		this.consecutiveIcons.Clear();
		this.consecutiveIcons.AddRange(consecutiveIcons);
		this.awaredPriceItemInfo = awaredPriceItemInfo;
		
		// A prize item takes precedence; otherwise today's entry, or past the last entry the last
		// one, is logged as nuts and bolts.
		if (awaredPriceItemInfo != null)
		{
			Singleton<FlurryController>.Instance.ConsecutiveLoginPrize(awaredPriceItemInfo, consecutiveLogins);
		}
		else
		{	
			foreach(LoginConsecutiveInfoDTO dto in consecutiveData)
			{
				if (dto == GetCurrentReward())
				{
					Singleton<FlurryController>.Instance.ConsecutiveLoginNutsAndBolts(dto.NutsBoltsAmounts, consecutiveLogins);
				}
			}
		}

		UILabel lblDayAmount = FindChildWithName<UILabel>("lbl_day_amount");
		if (lblDayAmount != null)
		{
			lblDayAmount.text = this.consecutiveLogins.ToString();
			
			if (consecutiveLogins == 1){
				UILabel lblDaysInARow = FindChildWithName<UILabel>("lbl_days_in_a_row");
				lblDaysInARow.text = "DAY IN A ROW";
			}
		}

		// Half the width left beside one centred cell, scaled by 720/Screen.height. For example, a
		// 1280×720 screen with a 400-wide prefab gives 1 × 440 = 440. SizeForCell and
		// CellForRowAtIndex use the same value for the padding rows.
		float padding = 720.0f / Screen.height * ((Screen.width - CellPrefab.width) / 2.0f);
		PaddingOffset = padding / 2f;
		if (listView != null) listView.UpdateList();

		HandleSeventhConsecutiveLoginAchievement();
	}

	public void Unload()
	{
		assetReferenceCounter.ReleaseAllCountedAssetReference();		
	}
	
	private void HandleSeventhConsecutiveLoginAchievement()
	{
		// Fires only when the count is exactly 7, not on later days.
		if(consecutiveLogins == 7) { AchievementsUtil.AwardAchievement("CONSECUTIVE_LOGIN_ACHIEVEMENT_ID"); }
	}
	
	public void ScrollToCurrent()
	{
		// Needs the rows to be built first, since ShowNewItem relies on the cells recorded by
		// CellForRowAtIndex.
		StartCoroutine(ShowNewItem());
	}
	
	override protected int NumberOfRowsForListView(ListView listView)
	{
		// Row 0 and row Count+1 are padding cells around the data rows, so data row i maps to
		// consecutiveData[i-1].
		return consecutiveData.Count + 2;
	}

	override protected Vector2 SizeForCell(ListView listView, int index)
	{
		Vector2 cellSize = base.SizeForCell(listView, index);

		if (index == 0 || index > consecutiveData.Count)
		{
			var padding = 720.0f / Screen.height * ((Screen.width - CellPrefab.width) / 2.0f);
			cellSize.x = padding;
		}

		return cellSize;
	}
	
	override protected ListViewCell CellForRowAtIndex(ListView listView, int index)
	{
		if (index == 0 || index > consecutiveData.Count)
		{
			float padding = 720.0f / Screen.height * ((Screen.width - CellPrefab.width) / 2.0f);

			return CreatePaddingCell(index, padding);
		}
		
		var item = consecutiveData[index-1];
		
		ConsecutiveBonusListViewCell cell = listView.DequeueOrCreateListViewCell(CellPrefab) as ConsecutiveBonusListViewCell;
		cell.name = index.ToString();

		// Only the 7-day row sets this. It keeps that row from ever showing as passed, so on any
		// login count above 7 it becomes the new cell instead.
		bool isReallyActive = false;
		
		switch(item.NumberOfLogins)
		{
		case 1:
			cell.DayAmount = item.NumberOfLogins + " DAY";
			break;
		case 7:
			cell.DayAmount = item.NumberOfLogins + "+ DAYS";
			isReallyActive = true;
			break;
		default:
			cell.DayAmount = item.NumberOfLogins + " DAYS";
			break;
		}

		cell.NutsAndBoltsEnabled = item.NutsBoltsAmounts > 0;
		cell.GenericAmount = item.NutsBoltsAmounts;
		
		cell.IconTexture = null;
		cell.RarityEnabled = false;
		cell.RarityValue = 0;
		cell.NextEnabled = false;
		// With consecutiveLogins 3 and rows 1–7, rows 1 and 2 are passed, row 3 becomes newCell
		// with NextEnabled, and row 4 becomes nextCell. currentCell ends as the last passed row
		// built.
		cell.IsActive = item.NumberOfLogins < consecutiveLogins && !isReallyActive;

		// On day 1 the first row is both current and new, so ShowNewItem skips the step scroll;
		// NextEnabled is left off.
		if(item.NumberOfLogins == consecutiveLogins && item.NumberOfLogins == 1 ) 
		{
			currentCell = cell;
			newCell = cell;
		}
		else if(cell.IsActive) currentCell = cell;
		else if(newCell == null && ( item.NumberOfLogins == consecutiveLogins || ( isReallyActive && item.NumberOfLogins < consecutiveLogins ) ) ) 
		{
			cell.NextEnabled = true;
			newCell = cell;
		} 
		else if (nextCell == null && item.NumberOfLogins == consecutiveLogins + 1) nextCell = cell;

		return cell;
	}

	/// <summary>
	/// Loads every pool icon before cycling, shows the received part's icon in the meantime, then
	/// ping-pongs through the pool icons every 0.25 s until the coroutine is stopped; with no pool
	/// icon loaded it ends on the received part's icon.
	/// </summary>
	private IEnumerator RotateTextures(ConsecutiveBonusListViewCell poolCell)
	{		
		List<Texture> icons = new List<Texture>();
		foreach(string iconAssetIdentifier in consecutiveIcons)
		{
			yield return Singleton<AssetBundles>.Instance.LoadAsset(iconAssetIdentifier, "Icons/", true, (asset) =>
			{
				assetReferenceCounter.IncreaseReference(iconAssetIdentifier, 1);
				Texture icon = asset as Texture;
				if (icon != null) icons.Add(icon);
			});
		}

		// receivedParts[0] is read directly, so a day without nuts and bolts needs at least one
		// received part.
		RobotPartInfoDTO partInfo = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(p => p.ID == receivedParts[0].RobotPartInfoID);
		if (partInfo != null)
		{
			yield return Singleton<AssetBundles>.Instance.LoadAsset(partInfo.AssetIdentifier + "_" + partInfo.Type + "_icon", "Icons/", true, (asset) =>
			{
				assetReferenceCounter.IncreaseReference(partInfo.AssetIdentifier + "_" + partInfo.Type + "_icon", 1);
				Texture icon = asset as Texture;
				poolCell.IconTexture = receivedPartIcon = icon;
			});
		}
		
		// With icons A, B, C the order is A B C C B A, repeated. The loop only ends when
		// ShowNewItem stops the coroutine, and it is skipped when no icons loaded.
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
	
	LoginConsecutiveInfoDTO GetCurrentReward()
	{
		// With entries for 1–7 logins, 10 logins finds no match, falls back to the 7 entry, and
		// returns it since 10 ≥ 7. At 0 logins the same fallback returns null.
		LoginConsecutiveInfoDTO reward = consecutiveData.Find(x => x.NumberOfLogins == consecutiveLogins);
		if (reward == null)
		{
			reward = consecutiveData[consecutiveData.Count-1];
			if (consecutiveLogins < reward.NumberOfLogins)
			{
				reward = null;
			}
		}
		return reward;
	}

	private IEnumerator ShowNewItem()
	{
		int currentIndex = -1;
		if (currentCell != null) {
			// The row index from the cell name is shifted by 2 before scrolling; without a current
			// cell, -1 is passed.
			int.TryParse( currentCell.name, out currentIndex );
			currentIndex -= 2;
		}

		// Scroll to current
		yield return ScrollToIndex(currentIndex, true, true);
		
		if(newCell == null) 
		{
			if ( ConsecutiveBonusDone != null ) ConsecutiveBonusDone();
			yield break;
		} 
		
		if(currentCell != newCell)
		{
			// Not yielded on; the fixed 1 s wait gives the step to the next row time to play
			// before that row is marked.
			ScrollToIndex(currentIndex+1, 1f, true, null);
			yield return new WaitForSeconds(1f);
		}

		// Marks the earned day as claimed and moves the next-day marker on to the following row.
		newCell.IsActive = true;
		newCell.NextEnabled = false;
		
		if(nextCell != null) nextCell.NextEnabled = true;

		// Reward without nuts and bolts is a prize pool, so its icons are cycled for 3 s before
		// the snap effect; started by name so the cycling can be stopped, leaving the received
		// part shown.
		if(!newCell.NutsAndBoltsEnabled)
		{
			StartCoroutine("RotateTextures", newCell);
			yield return new WaitForSeconds(3f);
			StopCoroutine("RotateTextures");
			newCell.IconTexture = receivedPartIcon;
		}      

		newCell.PlayBorderPartical();
		AudioController.Play("AwardsScreenSnap");

		// Tell any observers that the animation finished
		if (ConsecutiveBonusDone != null) ConsecutiveBonusDone();
	}
}
