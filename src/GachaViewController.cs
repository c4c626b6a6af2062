/*
 * Lists shipment pools in a horizontal list, treats whichever cell sits nearest a fixed screen
 * point as selected, and previews that pool's contents on a 3D robot that changes every few
 * seconds. WillTransitionIn clears the list, shows a spinner and requests pools from GachaDAL;
 * OnGetGacha stores the pools, refreshes the list and restores any earlier selection. Each frame,
 * Update finds the nearest cell and calls SelectGachaPool, which fills the detail labels and
 * restarts the preview coroutines. Those coroutines share currentShowingParts with
 * GetRandomPoolPart and GetRandomSet. The user tag "tutorial_award_part_available" turns on a
 * tutorial mode that blocks input, makes every pool free, scrolls to the head pool and disables
 * the back button.
 */
using System;
using System.Linq;
using FENRIREX;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaViewController : HorizontalListViewController<GachaListViewCell> 
{
	public string gachaCellPrefabPath;
 	/// <summary>
 	/// Seconds LoopGachaParts waits before it shows the next random part or set.
 	/// </summary>
 	public float partSwitchTime = 5;

	public ViewController backViewController;
	public WarehouseRobot warehouseRobot;
	public WarehousBox warehousBox;
	public GachaPopupViewController gachaPopup;
	public SwitchRobotViewController SwitchRobotViewController;

	private SpinnerPopupViewController spinner;
	private AlertPopupViewController alertPopup;
	private UIWidget selectedGachaView;
	public List<GachaPool> gachaPoolList = new List<GachaPool>();
	private GachaPool selectedGachaPool;
	/// <summary>
	/// The same list object is handed to GetRandomPoolPart and GetRandomSet, which clear and refill
	/// it in place; its first entry is excluded on the next pick so the preview changes each time.
	/// </summary>
	private List<RobotPartInfoDTO> currentShowingParts = new List<RobotPartInfoDTO>();
	/// <summary>
	/// Index into gachaPoolList of the last selected pool, or -1 for none; btn_back_OnClick resets
	/// it, so a selection survives only while the screen is left some other way.
	/// </summary>
	private int previouslySelectedGacha = -1;

	public override void Start()
	{
		listView = FindChildWithName<ListView>("tbl_select_gacha");
		base.Start();

		selectedGachaView = FindChildWithName<UIWidget>("selected_gacha");
		selectedGachaView.gameObject.SetActive(false);

		cancelElement = FindChildWithName<InteractableElement>("btn_back");
		UpdateListView();

		if(previouslySelectedGacha != -1) {
			UpdateToSelectedGachaPool();
		}
	}

	/// <summary>
	/// Matches by poolIdentifier rather than by reference, because OnGetGacha replaces
	/// gachaPoolList with a fresh list; if no pool matches, index stays -1 and is passed on as is.
	/// </summary>
	private void UpdateToSelectedGachaPool() {
		//Return if null
		if(selectedGachaPool == null) return;
		
		//Get index
		int index = -1;
		for(int i = 0; i < gachaPoolList.Count; i++) {
			if(gachaPoolList[i] != null && gachaPoolList[i].poolIdentifier == selectedGachaPool.poolIdentifier) {
				index = i;
				break;
			}
		}

		//We have an id, select that gachapool and scroll to it
		SelectGachaPool(selectedGachaPool);
		UpdateListView();
		ScrollToIndex(index, false);
	}

	protected override void WillTransitionIn()
	{
		// The detail panel stays hidden until OnGetGacha has at least one pool to show.
		if ( selectedGachaView != null )
		{
			selectedGachaView.gameObject.SetActive(false);
		}

		//Create spinner
		if (spinner == null)
		{
			// OnGetGacha hides and clears this spinner; while it is set, btn_back_OnClick ignores
			// taps.
			spinner = SpinnerPopupViewController.CreateSpinner();
			spinner.Show("LOADING");
		}

		//Update menu title
		Hashtable title = new Hashtable();
		title.Add("title", "ROBOT SHIPMENTS");
		NotificationCenter.PostNotification("NotificationSetMenuTitle", this, title);

		//Clear shipment list
		if (gachaPoolList != null)
		{
			gachaPoolList.Clear();
		}
		// Refreshing the emptied list keeps the previous visit's pools from showing while the
		// request runs.
		UpdateListView();

		//Update gacha list
		GachaDAL.GetGacha(OnGetGacha);

		//Update current panel
		MainMenuViewController.currentActivePanel = this;

		//Set room notification
		Hashtable value = new Hashtable();
		value.Add("room", RoomsController.RoomType.Room_Warehouse);
		NotificationCenter.PostNotification("NotificationRoomSetRoom", this, value);

		//Activate 3D objects
		warehouseRobot.gameObject.SetActive(true);
		warehousBox.gameObject.SetActive(true);

		//If head shipment is available for claim...
		bool hasHeadShipmentTutorial = Singleton<GameParameters>.Instance.User.tags.Contains("tutorial_award_part_available");
		GameObject tutorialFlowBlocker = FindChildWithName("TutorialFlowBlocker");
		// The blocker is active only while the tutorial tag is present, and it is switched off
		// again on later visits.
		tutorialFlowBlocker.SetActive(hasHeadShipmentTutorial);
		if( hasHeadShipmentTutorial ) {
			//Setup background blocking and arrow overlay images
			GameObject uiRoot = GameObject.Find("UI Root");	

			UIWidget tutorialColider = FindChildWithName<UIWidget>("TutorialCollider"); 
			UITexture tutorialTexture = FindChildWithName<UITexture>("TutorialTexture");

			SetupFullscreenAnchors(tutorialColider, uiRoot.transform);
			SetupFullscreenAnchors(tutorialTexture, uiRoot.transform);
		}

		SwitchRobotViewController.HideSwitchButtons();
	}



	/// <summary>
	/// Relative values of 0 on the left and bottom and 1 on the right and top, all with zero
	/// offsets, pin each edge of the widget to the same edge of the target; ResetAnchors applies
	/// the new anchors.
	/// </summary>
	private void SetupFullscreenAnchors(UIWidget widget, Transform target ) {
		widget.leftAnchor.target = target;
		widget.leftAnchor.relative = 0;
		widget.leftAnchor.absolute = 0;
		widget.rightAnchor.target = target;
		widget.rightAnchor.relative = 1f;
		widget.rightAnchor.absolute = 0;
		widget.topAnchor.target = target;
		widget.topAnchor.relative = 1f;
		widget.topAnchor.absolute = 0;
		widget.bottomAnchor.target = target;
		widget.bottomAnchor.relative = 0;
		widget.bottomAnchor.absolute = 0;
		widget.ResetAnchors();
	}

	protected override void DidTransitionIn() {
		base.DidTransitionIn();
	}


	/// <summary>
	/// The 0.2 second wait lets the list lay out its cells first; the pool is found by a
	/// case-insensitive "head" match in its name.
	/// </summary>
	private IEnumerator TutorialFlowRoutine() {
		yield return new WaitForSeconds(0.2f);
		int indexOfHeadShipment = gachaPoolList.IndexOf(gachaPoolList.Find(x => x.name.ToLower().Contains("head")));

		base.ScrollToIndex(indexOfHeadShipment, 1, false);
	}

	protected override void WillTransitionOut()
	{
	    base.WillTransitionOut();
		// Both coroutines were started by name, so they can be stopped by name here.
		StopCoroutine("LoopGachaParts");
		StopCoroutine("StartLoopGachaParts");	

		SwitchRobotViewController.LoadRobot(null);
	}

	private void UpdateListView()
	{
		if (listView != null)
		{
			listView.UpdateList();
		}
	}

	/// <summary>
	/// Update calls this every frame, so the reference check makes a repeated call do nothing; only
	/// a real change plays the sound, rewrites the labels and restarts the preview.
	/// </summary>
	private void SelectGachaPool(GachaPool gachaPool)
	{
		if (selectedGachaPool == gachaPool)
		{
			return;
		}
		else
		{
			AudioController.Play("ScrollMenu");
			selectedGachaPool = gachaPool;
			previouslySelectedGacha = gachaPoolList.IndexOf(gachaPool);

			//Update description
			UILabel gachaTitle = FindChildWithName<UILabel>("lbl_gacha_title");
			if (gachaTitle != null)
			{
				gachaTitle.text = gachaPool.name.ToUpper();
			}

			//Update type
			UILabel gachaType = FindChildWithName<UILabel>("lbl_gacha_type");
			if (gachaType != null)
			{
				gachaType.text = gachaPool.category.ToString().ToUpper();
			}

			//Update rarity
			UILabel partRarity = FindChildWithName<UILabel>("lbl_part_rarity");
			if (partRarity != null)
			{
				// For example, minRarity 2 and maxRarity 4 give "2-4".
				partRarity.text = string.Format("{0}-{1}", gachaPool.minRarity, gachaPool.maxRarity);
			}

			//Update part
			UILabel partTitle = FindChildWithName<UILabel>("lbl_gacha_part_title");
			if (partTitle != null)
			{
				partTitle.text = gachaPool.category.ToString().ToUpper();
			}

			//Update type
			UILabel partType = FindChildWithName<UILabel>("lbl_gacha_part_type");
			if (partType != null)
			{
				partType.text = gachaPool.name.ToUpper();
			}

			//Update information
			UILabel partInformation = FindChildWithName<UILabel>("lbl_gacha_part_information");
			if (partInformation != null)
			{
				partInformation.text = gachaPool.description;
			}

			//Update price
			UILabel gachaPrice = FindChildWithName<UILabel>("lbl_gacha_price");
			if (gachaPrice != null)
			{
				// A price of zero or below is shown as "FREE", which is what the tutorial's zeroed
				// prices produce.
				if (gachaPool.price > 0)
				{
					gachaPrice.text = gachaPool.price.ToString();
				}
				else
				{
					gachaPrice.text = "FREE";
				}
			}

			//Update currency
			UISprite gearsCurrency = FindChildWithName<UISprite>("img_gears_icon");
			UISprite nutsAndBoltsCurrency = FindChildWithName<UISprite>("img_nuts_and_bolts_icon");
			if (gearsCurrency != null && nutsAndBoltsCurrency != null)
			{
				// Any currency other than Gears shows the nuts-and-bolts icon, and both sprites
				// must exist for either to change.
				if (gachaPool.currency == GachaPool.Currency.Gears)
				{
					gearsCurrency.gameObject.SetActive(true);
					nutsAndBoltsCurrency.gameObject.SetActive(false);
				}
				else
				{
					gearsCurrency.gameObject.SetActive(false);
					nutsAndBoltsCurrency.gameObject.SetActive(true);
				}
			}

			// Stopping both before the restart keeps only one preview chain running, and fast
			// scrolling just restarts the 0.5 second delay in StartLoopGachaParts instead of
			// loading a robot for every cell passed.
			StopCoroutine("LoopGachaParts");
			StopCoroutine("StartLoopGachaParts");	
			StartCoroutine("StartLoopGachaParts");	
		}
	}

	public override void Update()
	{
		base.Update();

		// The reference point is given for a 720-pixel-high screen and scaled by height; on a
		// 1080-high screen it becomes (360, 904.5).
		Vector3 testPos = new Vector3(240f, 603f, 0f);
		float resFactor = Screen.height / 720f;
		testPos = testPos * resFactor;
		int closestIndex = -1;
		float closestSqrMag = 0f;
		foreach ( Transform child in listView.transform )
		{
			int index = -1;
			// Only cells whose name parses as an index count, so the padding cell named "Padding
			// cell" is skipped.
			if ( !int.TryParse(child.name, out index) )
			{
				continue;
			}

			Vector3 screenPos = GUICamera.WorldToScreenPoint(child.position);
			Vector3 distance = screenPos - testPos;
			// Squared distances are compared directly, and the -1 check accepts the first
			// candidate.
			if ( closestIndex == -1 || distance.sqrMagnitude < closestSqrMag )
			{
				closestIndex = index;
				closestSqrMag = distance.sqrMagnitude;
			}
		}

		// The bound check drops cells whose index no longer exists in the list, for example just
		// after WillTransitionIn has cleared it.
		if ( closestIndex >=0 && closestIndex < gachaPoolList.Count )
		{
			selectedIndex = closestIndex;
			SelectGachaPool(gachaPoolList[closestIndex]);
		}
	}

	protected override int NumberOfRowsForListView(ListView listView)
	{
		// The extra row is a trailing padding cell, so the last pool can still scroll to the
		// reference point.
		return gachaPoolList.Count + 1;
	}

	protected override Vector2 SizeForCell(ListView listView, int index)
	{
		if ( index < gachaPoolList.Count )
		{
			return new Vector2(CellPrefab.width, CellPrefab.height);
		}
		else
		{
			// 850 is scaled by 720 over the screen height; on a 1080-high screen the row is about
			// 566.7 wide.
			float padWidth = 720f / Screen.height * 850;
			return new Vector2(padWidth, CellPrefab.height);
		}
	}

	private void OnGetGacha(Result result)
	{
		//Destroy spinner
		if (spinner != null)
		{
			// The spinner is removed whether or not the request succeeded.
			spinner.Hide();
			spinner = null;
		}

		if (result.Success)
		{
			//Save pools to game parameters
			GachaDTO gachaPools = result.GetData<GachaDTO>();
			// Pools are stored in GameInfo and then read back through GetGachaPools, which
			// supplies the new gachaPoolList.
			Singleton<GameParameters>.Instance.GameInfo.GachaPools = gachaPools.gachaPools;

			//Load the pools
			gachaPoolList = Singleton<GameParameters>.Instance.GetGachaPools();
			
			bool hasHeadShipmentTutorial = Singleton<GameParameters>.Instance.User.tags.Contains("tutorial_award_part_available");
			if(hasHeadShipmentTutorial) {
				StartCoroutine("TutorialFlowRoutine");	

				//Do not restrict head shipment for the tutorial...
				foreach(var gachaPool in gachaPoolList) {
					// Zeroing price and stepPrice on every pool makes all of them show as "FREE"
					// during the tutorial.
					gachaPool.price = 0;
					gachaPool.stepPrice = 0;
				}
			}

			if ( gachaPoolList.Count > 0 && selectedGachaView != null )
			{
				selectedGachaView.gameObject.SetActive(true);
			}

			UpdateListView();
			// In the tutorial with no earlier selection, TutorialFlowRoutine does the scrolling
			// instead.
			if(previouslySelectedGacha != -1 || !hasHeadShipmentTutorial) {
				UpdateToSelectedGachaPool();
			}
		}
		else
		{
			alertPopup = AlertPopupViewController.CreatePopup();
			// Its button callback leaves for backViewController, since the screen has nothing to
			// show.
			alertPopup.ShowWithMessages("ERROR-15", "Info", "Error", "Shipment information could not be retrieved", AlertPopupButtonCallback);
		}
	}

	private void AlertPopupButtonCallback(AlertPopupViewController alert)
	{
		alertPopup.Hide();
		// Clearing the reference lifts the block on the back button.
		alertPopup = null;

		TransitionToViewController(backViewController, true);
	}

	protected override ListViewCell CellForRowAtIndex(ListView listView, int index)
	{
		if ( index >= gachaPoolList.Count )
		{
			// The padding cell is built from scratch each time: a collider, a kinematic Rigidbody
			// and a UIDragScrollView let a drag that starts on it still scroll the list.
			GameObject paddingObject = new GameObject("Padding cell");
			paddingObject.transform.parent = listView.transform;
			paddingObject.transform.localPosition = Vector3.zero;
			paddingObject.transform.localScale = Vector3.one;
			paddingObject.layer = gameObject.layer;
			
			// For example, a 1280x720 screen with 400-wide cells gives 720/720 × (1280 − 800) =
			// 480.
			float padWidth = 720f / Screen.height * (Screen.width - CellPrefab.width * 2f);
			BoxCollider paddingCollider = paddingObject.AddComponent<BoxCollider>();
			paddingCollider.size = new Vector3(padWidth, CellPrefab.height, 1f);
			paddingCollider.center = new Vector3(padWidth / 2f, CellPrefab.height / 2f, 0f);
			
			UIWidget paddingWidget = paddingObject.AddComponent<UIWidget>();
			paddingWidget.pivot = UIWidget.Pivot.TopLeft;
			paddingWidget.width = (int)padWidth;
			paddingWidget.height = (int)CellPrefab.height;
			paddingWidget.autoResizeBoxCollider = true;
			
			Rigidbody paddingBody = paddingObject.AddComponent<Rigidbody>();
			paddingBody.isKinematic = true;
			paddingBody.useGravity = false;
			
			UIDragScrollView dragScrollView = paddingObject.AddComponent<UIDragScrollView>();
			dragScrollView.scrollView = this.GetComponent<UIScrollView>();
			
			ListViewCell cell = paddingObject.AddComponent<ListViewCell>();
			cell.width = padWidth;
			cell.height = CellPrefab.height;
			return cell;
		}
		
		GachaListViewCell listCell = listView.DequeueOrCreateListViewCell(CellPrefab) as GachaListViewCell;
		// Update and OnCellSelected parse this name back into the pool index.
		listCell.name = index.ToString();
		
		GachaPool pool = gachaPoolList[index];
		
		// The first chance is a fraction and is cut down to a whole percent, so 0.355 becomes 35;
		// the pool needs at least one entry here.
		float newItemChance = pool.newItemChances[0];
		int newItemPercent = (int)(newItemChance * 100.0f);
		
		listCell.Title = pool.name;
		listCell.Type = pool.category;
		listCell.Percentage = newItemPercent;
		listCell.Rarity = string.Format("{0}-{1}", pool.minRarity, pool.maxRarity);

		return listCell;
	}

	protected override void OnCellSelected(ListView listView, ListViewCell cell)
	{
		// As in Update, the padding cell's name is no index, so a tap on it selects nothing.
		int index = -1;
		if ( !int.TryParse(cell.gameObject.name, out index) )
		{
			return;
		}
		// Nothing is selected here; Update selects whichever cell ends up nearest the reference
		// point after the scroll.
		ScrollToIndex(index, true);
	}

	public void btn_back_OnClick()
	{
		// Back is ignored while an alert, a spinner or the purchase popup is up, and for as long
		// as the tutorial tag is present.
		if ( alertPopup != null || spinner != null || gachaPopup.spinner != null || gachaPopup.gameObject.activeInHierarchy || 
		    Singleton<GameParameters>.Instance.User.tags.Contains("tutorial_award_part_available") ) {
			return;
		}

		AudioController.Play("Btn_Back");
		TransitionToViewController(backViewController, true);

		warehouseRobot.gameObject.SetActive(false);
		warehousBox.gameObject.SetActive(false);
		// Clearing the index stops Start and OnGetGacha from restoring this selection on the next
		// visit.
		previouslySelectedGacha = -1;
	}

	public void btn_buy_gacha_OnClick()
	{
		if ( selectedGachaPool != null )
		{
			// During the tutorial, a pool without "head" in its name is renamed on the shared pool
			// object before the popup opens.
			if(Singleton<GameParameters>.Instance.User.tags.Contains("tutorial_award_part_available") && !selectedGachaPool.name.ToLower().Contains("head") ) {
				selectedGachaPool.name = "HEAD SHIPMENT";
			}

			AudioController.Play("Btn_Forward");
			gachaPopup.Show(selectedGachaPool);
		}
		else
		{
			AudioController.Play("Failed");
		}
	}

	IEnumerator StartLoopGachaParts()
	{
		// Half a second must pass on one pool before its preview starts loading.
		yield return new WaitForSeconds(0.5f);
		StartCoroutine("LoopGachaParts");	
	}

	/// <summary>
	/// Needs a selected pool; each pass picks new parts, then starts itself again by name after
	/// partSwitchTime, so the whole chain stops through StopCoroutine("LoopGachaParts"). Other
	/// categories pick nothing, but the loop keeps running.
	/// </summary>
	IEnumerator LoopGachaParts()
	{
		//0 == pool or bundle
		if (selectedGachaPool.category == GachaPool.Category.Pool || selectedGachaPool.category == GachaPool.Category.Bundle)
		{
			currentShowingParts = GetRandomPoolPart(selectedGachaPool, currentShowingParts);
			SetSwitchRobot(currentShowingParts);
			if (currentShowingParts.Count > 0)
				UpdateGachePartInfoPanel(currentShowingParts[0]);
		}
		else if (selectedGachaPool.category == GachaPool.Category.Sets)
		{
			currentShowingParts = GetRandomSet(selectedGachaPool, currentShowingParts);
			SetSwitchRobot(currentShowingParts);
			if (currentShowingParts.Count > 0)
				UpdateGachePartInfoPanel(currentShowingParts[0]);
		}

		yield return new WaitForSeconds (partSwitchTime);
		StartCoroutine("LoopGachaParts");	
	}

	void SetSwitchRobot(List<RobotPartInfoDTO> partsInfo = null)
	{
		if(partsInfo == null) 
			partsInfo = new List<RobotPartInfoDTO>();

		// Every slot starts with the "RobotNekd" asset, so slots that no part fills keep that
		// default.
		Dictionary<GarageFilter, string> robotParts = new Dictionary<GarageFilter, string>
		{
			{ GarageFilter.Legs, "RobotNekd" },
			{ GarageFilter.Head, "RobotNekd" },
			{ GarageFilter.Torso, "RobotNekd" },
			{ GarageFilter.LeftArms, "RobotNekd" },
			{ GarageFilter.RightArms, "RobotNekd" },
		};
		
		foreach (RobotPartInfoDTO info in partsInfo)
		{
			// An unknown type is ignored, and a later part of the same type replaces an earlier
			// one.
			switch(info.Type)
			{
			case "legs":
				robotParts[GarageFilter.Legs] = info.AssetIdentifier;
				break;
				
			case "head":
				robotParts[GarageFilter.Head] = info.AssetIdentifier;
				break;
				
			case "arm_left":
				robotParts[GarageFilter.LeftArms] = info.AssetIdentifier;
				break;
				
			case "arm_right":
				robotParts[GarageFilter.RightArms] = info.AssetIdentifier;
				break;
				
			case "torso":
				robotParts[GarageFilter.Torso] = info.AssetIdentifier;
				break;
			}
		}

		SwitchRobotViewController.LoadRobot(robotParts, ()=>{
			// Once loading finishes, the animation for one randomly chosen part's type plays; an
			// empty list plays none.
			if(partsInfo.Count > 0) {
				int ind = UnityEngine.Random.Range(0, partsInfo.Count);
				SwitchRobotViewController.PlayPartAnimation(partsInfo[ind].Type);
			}
		});
	}

	List<RobotPartInfoDTO> GetRandomPoolPart(GachaPool pool, List<RobotPartInfoDTO> oldShowingParts)
	{
		// The copy is sorted by ascending Probability, so the size limits below keep the
		// lowest-probability items.
		List<GachaItemInfoDTO> itemsCopy = pool.items.OrderBy(n => n.Probability).ToList();
		if (oldShowingParts.Count > 0)
			itemsCopy.RemoveAll(p => p.ItemID == oldShowingParts[0].DataKey);

		// Only entries of type "part" remain; if none do, the old list is returned untouched and
		// the preview keeps its current part.
		itemsCopy.RemoveAll(p => p.ItemType != "part");  //Remove bundle

		if (itemsCopy.Count == 0) 
			return oldShowingParts;

		// Pools with maxRarity above 3 are cut to 12 candidates; for example, 20 items leave the
		// first 12 after sorting.
		if(pool.maxRarity > 3 && itemsCopy.Count > 12) {
			itemsCopy.RemoveRange(12, itemsCopy.Count-12);
		}

		// Clearing happens only after a candidate is known to exist, because this list is the same
		// object as currentShowingParts.
		oldShowingParts.Clear();
		int randomIndex = UnityEngine.Random.Range(0, itemsCopy.Count);
		// A key with no matching part is skipped, as in GetRandomSet, and the list stays empty.
		RobotPartInfoDTO findPart = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(p => p.DataKey == itemsCopy[randomIndex].ItemID);
		if(findPart != null)
			oldShowingParts.Add(findPart);

		return oldShowingParts;
	}
	
	List<RobotPartInfoDTO> GetRandomSet(GachaPool pool, List<RobotPartInfoDTO> oldShowingParts)
	{
		// Set items hold comma-separated part keys in ItemID, and any set whose ItemID contains
		// the key of the currently shown part is excluded.
		List<GachaItemInfoDTO> itemsCopy = pool.items.OrderBy(n => n.Probability).ToList();
		if (oldShowingParts.Count > 0)
			itemsCopy.RemoveAll(p => p.ItemID.Contains(oldShowingParts[0].DataKey));
		
		itemsCopy.RemoveAll(p => p.ItemType != "set");

		if (itemsCopy.Count == 0) 
			return oldShowingParts;

		// Sets are cut to 10 candidates whatever the rarity.
		if(itemsCopy.Count > 10) {
			itemsCopy.RemoveRange(10, itemsCopy.Count-10);
		}
		
		oldShowingParts.Clear();
		int randomIndex = UnityEngine.Random.Range(0, itemsCopy.Count);

		// Keys are split on commas and trimmed, so "a, b" looks up "a" and "b"; keys with no
		// matching part are skipped.
		string[] itemIDs = itemsCopy[randomIndex].ItemID.Split(',');
		foreach (string dataKey in itemIDs)
		{
			RobotPartInfoDTO findPart = Singleton<GameParameters>.Instance.GameInfo.RobotParts.Find(p => p.DataKey == dataKey.Trim());
			if(findPart != null)
				oldShowingParts.Add(findPart);
		}

		return oldShowingParts;
	}
	
	void UpdateGachePartInfoPanel(RobotPartInfoDTO robotPart)
	{
		// Only the set of the first shown part is used; if no set matches, the panel keeps its
		// previous values.
		RobotSetInfoDTO robotSet = Singleton<GameParameters>.Instance.GameInfo.RobotSets.Find(p => p.SetIdentifier == robotPart.SetIdentifier);
		if (robotSet == null)
		{
			return;
		}

		UISprite discoIcon = FindChildWithName<UISprite>("img_gacha_magnetism_icon_disco");
		// Affinities map to icons as Club to disco, Pop to stage and Street to street.
		if (discoIcon != null)
			discoIcon.gameObject.SetActive(robotSet.Affinitys.Contains("Club"));

		UISprite stageIcon = FindChildWithName<UISprite>("img_gacha_magnetism_icon_stage");
		if (stageIcon != null)
			stageIcon.gameObject.SetActive(robotSet.Affinitys.Contains("Pop"));

		UISprite streetIcon = FindChildWithName<UISprite>("img_gacha_magnetism_icon_street");
		if (streetIcon != null)
			streetIcon.gameObject.SetActive(robotSet.Affinitys.Contains("Street"));

		UILabel rarity = FindChildWithName<UILabel>("lbl_rarity");
		if (rarity != null)
			rarity.text = robotPart.Rarity.ToString();

		UILabel setName = FindChildWithName<UILabel>("lbl_robot_set_name");
		// Although the label is for the set name, it shows the part's own Name in upper case.
		if (setName != null)
			setName.text = robotPart.Name.ToUpper();
	}
}

class Tip
{
	public string Title;
	public string Text;
}
