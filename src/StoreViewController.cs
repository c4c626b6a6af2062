/*
 * Runs the horizontally scrolling store list and the detail panel for the item nearest a fixed
 * screen point. ReloadList rebuilds storeItems from the game's shop items under the current
 * filter, dropping circuit boards the user already owns. The list view then asks for one more row
 * than there are items, and that last row is a padding cell. Every frame, Update finds the nearest
 * numbered cell and shows its item through SelectPart. Buying a currency item leads to the bank
 * dialog or an editor warning. Other items open the purchase popup, whose completion refreshes
 * user data and reloads the list at the saved index. Icon loads are recorded in loadedIcons and
 * released when the view transitions out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreViewController : HorizontalListViewController<StoreListViewCell>
{
    public FENRIREX.ViewController backViewController;
    public StoreFiltersViewController filterViewController;
    public StorePopupViewController popupViewController;

    /// <summary>
    /// Compared by reference in SelectPart to skip repeated selection. It is cleared on transition
    /// out so the panel refills next time.
    /// </summary>
    private ShopItemInfoDTO selectedItem;
    private List<ShopItemInfoDTO> storeItems = new List<ShopItemInfoDTO>();
    /// <summary>
    /// Both popups are static, so they are shared by every instance. The back button is blocked
    /// while either is set.
    /// </summary>
    private static SpinnerPopupViewController spinner;
    private static AlertPopupViewController alertPopup = null;
    /// <summary>
    /// Reused by WillTransitionIn and OnUpdatedUser to rebuild the list with the filter last
    /// chosen.
    /// </summary>
    private StoreFilter latestFilterMethod = StoreFilter.None;
    /// <summary>
    /// The position restored after a reload. OnBoughtItem sets it, and DidTransitionOut resets it
    /// to zero, which means no scroll.
    /// </summary>
    private int latestIndex = 0;
    /// <summary>
    /// Gets one entry per finished icon load, duplicates included, so DidTransitionOut releases one
    /// reference per load.
    /// </summary>
    private List<string> loadedIcons = new List<string>();
    /// <summary>
    /// Created on the first request for the padding row and reused after that.
    /// </summary>
    private GameObject paddingCell;
    /// <summary>
    /// A pending category to scroll to. It is cleared only once a matching item is found, so a miss
    /// is retried on the next reload or transition in.
    /// </summary>
    public string scrollToCategory = string.Empty;

    public override void Start()
    {
        listView = this.FindChildWithName<FENRIREX.ListView>("tbl_select_part");
        
        base.Start();
        
        cancelElement = this.FindChildWithName<FENRIREX.InteractableElement>("btn_back");

        filterViewController.OnSettingsChanged += filterViewController_OnSettingsChanged;
        
        ReloadList(StoreFilter.None);
    }

    /// <summary>
    /// Scrolls to the first item whose category matches exactly. For example, with categories
    /// [CURRENCY, CIRCUITBOARDS, CIRCUITBOARDS] and "CIRCUITBOARDS", the target is index 1.
    /// </summary>
    public void ScrollToCategory(string category)
    {
        int targetIndex = -1;
        for (int i = 0; i < storeItems.Count; i++)
        {
            ShopItemInfoDTO shopItem = storeItems[i];
            if (shopItem.Category == category)
            {
                targetIndex = i;
                break;
            }
        }

        if (targetIndex == -1)
            return;

        this.ScrollToIndex(targetIndex, true);
        scrollToCategory = string.Empty;
    }
    
    private void filterViewController_OnSettingsChanged(StoreFilter filterMethod)
    {
        this.ReloadList(filterMethod);
    }

    /// <summary>
    /// None and All keep every shop item. Any other value is treated as combined flags, and each
    /// item is tested against CircuitBoards, then Items, then Currency. With Items|Currency, for
    /// example, a CIRCUITBOARDS item matches neither, since IsItemString excludes it, so it is left
    /// out. Circuit boards always pass through AddCircuitBoardItem.
    /// </summary>
    private void ReloadList(StoreFilter filterMethod)
    {
        latestFilterMethod = filterMethod;
        
        storeItems.Clear();
        
        if (filterMethod == StoreFilter.All || filterMethod == StoreFilter.None)
        {
            foreach (ShopItemInfoDTO shopItem in Singleton<GameParameters>.Instance.GameInfo.ShopItems)
            {
                if (shopItem.Category == "CIRCUITBOARDS")
                    AddCircuitBoardItem(shopItem);
                else
                    storeItems.Add(shopItem);
            }
        }
        else
        {
            foreach (ShopItemInfoDTO shopItem in Singleton<GameParameters>.Instance.GameInfo.ShopItems)
            {
                if ((filterMethod & StoreFilter.CircuitBoards) == StoreFilter.CircuitBoards && shopItem.Category == "CIRCUITBOARDS")
                    AddCircuitBoardItem(shopItem);
                else if ((filterMethod & StoreFilter.Items) == StoreFilter.Items && IsItemString(shopItem.Category))
                    storeItems.Add(shopItem);
                else if ((filterMethod & StoreFilter.Currency) == StoreFilter.Currency && IsCurrencyString(shopItem.Category))
                    storeItems.Add(shopItem);
            }
        }
        
        this.listView.UpdateList();

        // A pending category takes precedence over the saved index. The index is clamped to the
        // last item, so latestIndex 7 with five items scrolls to 4.
        if (scrollToCategory != string.Empty)
        {
            ScrollToCategory(scrollToCategory);
        }
        else if (latestIndex != 0)
        {
            if (latestIndex >= storeItems.Count)
                latestIndex = storeItems.Count - 1;
            
            this.ScrollToIndex(latestIndex);
        }
    }
    
    /// <summary>
    /// Skips the item if it is not available on this platform, or if any of its rewards equals the
    /// DataKey of a board in the user's CircuitBoardIDList. Board IDs with no info are ignored.
    /// </summary>
    private void AddCircuitBoardItem(ShopItemInfoDTO shopItem)
    {
        if (!shopItem.IsAvailableForCurrentPlatform)
            return;

        foreach (string reward in shopItem.Rewards)
        {
            List<string> boardIDs = Singleton<GameParameters>.Instance.User.CircuitBoardIDList;
            foreach (string boardID in boardIDs)
            {
                CircuitBoardInfoDTO boardInfo = Singleton<GameParameters>.Instance.GameInfo.GetCircuitBoardInfoDTOById(boardID);
                if (boardInfo != null)
                {
                    if (reward == boardInfo.DataKey)
                        return;
                }
            }
        }
        
        this.storeItems.Add(shopItem);
    }

    /// <summary>
    /// Only CURRENCY and NUTSANDBOLTS count as currency. Every other category except CIRCUITBOARDS
    /// counts as an item.
    /// </summary>
    private bool IsCurrencyString(string category)
    {
        return category == "CURRENCY" || category == "NUTSANDBOLTS";
    }
    
    private bool IsItemString(string category)
    {
        return !IsCurrencyString(category) && category != "CIRCUITBOARDS";
    }
    
    /// <summary>
    /// Sets the menu title and the warehouse room, and rebuilds the list with the last filter. That
    /// list is only rebuilt once listView exists, after Start.
    /// </summary>
    protected override void WillTransitionIn()
    {
        Hashtable title = new Hashtable();
        title.Add("title", "ITEMS");
        NotificationCenter.PostNotification("NotificationSetMenuTitle", this, title);

        MainMenuViewController.currentActivePanel = this;
        
        if (listView != null)
        {
            storeItems.Clear();
            this.ReloadList(this.latestFilterMethod);
            this.listView.UpdateList();
        }

        Hashtable data = new Hashtable();
        data.Add("room", RoomsController.RoomType.Room_Warehouse);
        NotificationCenter.PostNotification("NotificationRoomSetRoom", this, data);

        if (scrollToCategory != string.Empty)
        {
            ScrollToCategory(scrollToCategory);
        }
    }
    
    /// <summary>
    /// Resets the selection and scroll position, and releases one asset reference for each recorded
    /// icon load.
    /// </summary>
    protected override void DidTransitionOut()
    {
        selectedItem = null;
        latestIndex = 0;
        
        foreach (string iconName in loadedIcons)
        {
            Singleton<AssetBundles>.Instance.ReleaseAssetReference(iconName);
        }
        
        loadedIcons.Clear();
    }
    
    /// <summary>
    /// The reference point (240, 603) is scaled by screen height over 720, so on a 1080-pixel-high
    /// screen it becomes (360, 904.5). The nearest child by squared distance wins.
    /// </summary>
    public override void Update()
    {
        base.Update();
        
        Vector3 center = new Vector3(240.0f, 603.0f, 0.0f);
        float scale = Screen.height / 720.0f;
        center *= scale;
        
        int closestIndex = -1;
        float sqrDist = 0.0f;
        
        // Pick the closest cell
        foreach (Transform child in this.listView.transform)
        {
            // Ignore non-cell items in the list view
            int childIndex = -1;
            // CellForRowAtIndex names item cells by their index, so this skips the padding cell
            // and any other child.
            if (!int.TryParse(child.name, out childIndex))
                continue;
            
            Vector3 pos = GUICamera.WorldToScreenPoint(child.position);
            Vector3 dist = pos - center;

            if (closestIndex == -1 || dist.sqrMagnitude < sqrDist)
            {
                closestIndex = childIndex;
                sqrDist = dist.sqrMagnitude;
            }
        }
        
        // A numbered cell can outlive a reload that shortened the list, so its index is checked
        // against storeItems.Count. This runs every frame, and SelectPart returns early when the
        // item has not changed.
        if (closestIndex >= 0 && closestIndex < storeItems.Count)
        {
            this.selectedIndex = closestIndex;
            this.SelectPart(storeItems[closestIndex]);
        }
    }

    private string GetCategoryName(string category)
    {
        // Translate some categories for display
        if (category == "CIRCUITBOARDS")
            return "CIRCUIT BOARD";
        else if (category == "NUTSANDBOLTS")
            return "NUTS AND BOLTS";
        
        return category;
    }
    
    /// <summary>
    /// Fills the detail panel and plays the scroll sound, but only when the item differs from the
    /// current one.
    /// </summary>
    private void SelectPart(ShopItemInfoDTO shopItem)
    {
        if (selectedItem == shopItem)
            return;
        
        AudioController.Play("ScrollMenu");
        selectedItem = shopItem;
        
        UILabel partTitleLabel = this.FindChildWithName<UILabel>("lbl_part_title");
        if (partTitleLabel != null)
            partTitleLabel.text = shopItem.Name;
        
        UILabel partTypeLabel = this.FindChildWithName<UILabel>("lbl_part_type");
        if (partTypeLabel != null)
            partTypeLabel.text = GetCategoryName(shopItem.Category);

        GameObject saleGameObj = this.FindChildWithName("img_sale_selected");
        if (saleGameObj != null)
            saleGameObj.SetActive(shopItem.IsSale);
        
        UITexture textureIcon = this.FindChildWithName<UITexture>("tex_part_icon");
        if (textureIcon != null)
        {
            // The icon loads even if the selection moves on. A late callback then only counts the
            // load, and leaves the icon of the item selected now.
            Singleton<AssetBundles>.Instance.LoadAsset(shopItem.IconAssetIdentifier, "Icons/", true, delegate(UnityEngine.Object asset) {
                // This runs for every finished load, including loads that are no longer needed, so
                // every reference gets released.
                loadedIcons.Add(shopItem.IconAssetIdentifier);
                
                UnityEngine.Texture texture = asset as UnityEngine.Texture;
                if (selectedItem == shopItem)
                    textureIcon.mainTexture = texture;
            });
        }

        UILabel descriptionLabel = this.FindChildWithName<UILabel>("lbl_store_part_description");
        if (descriptionLabel != null)
            descriptionLabel.text = shopItem.Description;

        // Each price row is hidden when its cost is zero. The shared price caption is hidden only
        // when both costs are zero.
        GameObject soft_label = FindChildWithName("price_soft");
        if (soft_label != null)
            soft_label.SetActive(shopItem.SoftCost > 0);

        UILabel softPriceLabel = this.FindChildWithName<UILabel>("lbl_price_cpu");
        if (softPriceLabel != null)
            softPriceLabel.text = shopItem.SoftCost.ToString();
        
        GameObject gears_label = FindChildWithName("price_gears");
        if (gears_label != null)
            gears_label.SetActive(shopItem.PremiumCost > 0);

        UILabel gearsPriceLabel = this.FindChildWithName<UILabel>("lbl_price_gears");
        if (gearsPriceLabel != null)
            gearsPriceLabel.text = shopItem.PremiumCost.ToString();

        GameObject priceLabel = FindChildWithName("lbl_price_label");
        if (priceLabel != null)
            priceLabel.gameObject.SetActive(shopItem.PremiumCost != 0 || shopItem.SoftCost != 0);
    }
    
    public void btn_back_OnClick()
    {
        // Back is ignored while a spinner, an editor alert or the purchase popup is active.
        if (spinner != null || alertPopup != null || popupViewController.gameObject.activeInHierarchy)
            return;

        // Play a sound
        AudioController.Play("Btn_Back");
        
        this.TransitionToViewController(this.backViewController, true);
    }
    
    /// <summary>
    /// Only the CURRENCY category goes to the bank, or shows a warning in the editor. NUTSANDBOLTS
    /// and every other category open the purchase popup.
    /// </summary>
    public void btn_buy_OnClick()
    {
        AudioController.Play("Btn_Forward");
        
        if (selectedItem.Category == "CURRENCY")
        {
            if (Utilities.IsEditorPlatform)
            {
                alertPopup = AlertPopupViewController.CreatePopup();
                // The static alertPopup stays set until this dismissal handler clears it, which
                // blocks the back button meanwhile.
                alertPopup.ShowWithMessages("MESSE-11", "NO GEARS IN EDITOR", "WARNING", "You cannot purchase ixdalor ASC from the editor.", delegate(AlertPopupViewController popup) {
                    alertPopup.Hide();
                    alertPopup = null;
                });
            }
            else
            {
                ExternalBackGroundPopup.ShowBank();
            }
        }
        else
        {
            // Only a completion callback is passed, so a cancel or failure leaves the list
            // unchanged.
            popupViewController.Show(this.selectedItem, false, OnBoughtItem);
        }
    }

    /// <summary>
    /// Saves the current index, subscribes to the user-data notification and requests the refresh.
    /// OnUpdatedUser then reloads and unsubscribes, so each purchase adds and removes exactly one
    /// observer.
    /// </summary>
    private void OnBoughtItem()
    {
        latestIndex = selectedIndex;
        NotificationCenter.AddObserver("NotificationUserDataUpdated", OnUpdatedUser);
        Singleton<GameParameters>.Instance.User.UpdateUserData(true, false);
    }
    
    private void OnUpdatedUser(Notification notification)
    {
        ReloadList(latestFilterMethod);
        
        NotificationCenter.RemoveObserver("NotificationUserDataUpdated", OnUpdatedUser);
    }
    
    /// <summary>
    /// Looks the selected item up again by ID. Each reward is a format string whose {0} becomes
    /// ".android" on Android and nothing elsewhere, so "X{0}" becomes "X.android". The first item
    /// ID that matches a trimmed reward opens the bank dialog. Errors are only logged, and the item
    /// list is still scanned.
    /// </summary>
    private void OnGetASCItems(Ixdalor.SimpleAPIStatus status, Ixdalor.Error error, List<Ixdalor.ItemData> items) {
        ShopItemInfoDTO shopItem = Singleton<GameParameters>.Instance.GameInfo.ShopItems.Find(x => x.ID == this.selectedItem.ID);
        
        if (error != null) {
            Debug.Log("OnGetASCItems status: " + status);
            Debug.LogError("OnGetASCItems: "
                           + "Error: "
                           + error.localizedDescription + "; "
                           + error.code + "; "
                           + error.domain);
        }
        
        foreach (Ixdalor.ItemData itemData in items) {
            foreach (string reward in shopItem.Rewards)
            {
                string rewardString = reward;
                if (Application.platform == RuntimePlatform.Android)
                    rewardString = String.Format(reward, ".android");
                else
                    rewardString = String.Format(reward, string.Empty);
                
                rewardString = rewardString.Trim();
                
                if (itemData.itemId == rewardString) {
                    Ixdalor.SocialService.openBankDialog();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while a spinner already exists, so there is at most one spinner.
    /// </summary>
    private void ShowSpinner(string message)
    {
        if (spinner == null)
        {
            spinner = SpinnerPopupViewController.CreateSpinner();
            spinner.Show(message);
        }
    }

    private void HideSpinner()
    {
        if (spinner != null)
        {
            spinner.Hide();
            spinner = null;
        }
    }
    
    /// <summary>
    /// Clears the spinner. On success it asks the status bar to update gears; on error it only
    /// logs.
    /// </summary>
    private void OnPurchaseASC(Ixdalor.CancelableAPIStatus status, Ixdalor.Error error) {
        HideSpinner();
        
        if (error != null) {
            Debug.Log("OnPurchaseASC status: " + status);
            Debug.LogError("OnPurchaseASC: "
                           + "Error: "
                           + error.localizedDescription + "; "
                           + error.code + "; "
                           + error.domain);
        }
        else
        {
            NotificationCenter.PostNotification("NotificationStatusBarUpdateGears", null);
        }
    }

#region List
    /// <summary>
    /// The extra row is the padding cell at index storeItems.Count.
    /// </summary>
    protected override int NumberOfRowsForListView(FENRIREX.ListView listView)
    {
        // Add one for the end padding
        return storeItems.Count + 1;
    }
    
    protected override Vector2 SizeForCell(FENRIREX.ListView listView, int index)
    {
        // Handle the padding cell
        if (index >= storeItems.Count)
        {
            // Scales 850 units by 720 over screen height, which gives about 566.7 on a
            // 1080-pixel-high screen. CellForRowAtIndex sizes the same padding cell with its own
            // formula.
            float width = (720.0f / Screen.height) * 850.0f;
            return new Vector2(width, this.CellPrefab.height);
        }
        
        return base.SizeForCell(listView, index);
    }
    
    protected override FENRIREX.ListViewCell CellForRowAtIndex(FENRIREX.ListView listView, int index)
    {
        if (index >= storeItems.Count)
        {
            // Handle making a padding cell
            BoxCollider boxCollider = null;
            UIWidget widget = null;
            Rigidbody rbody = null;
            UIDragScrollView dragSV = null;
            FENRIREX.ListViewCell listViewCell = null;
            // The first call adds the collider, widget, kinematic rigidbody, drag-scroll and cell
            // components. Later calls fetch them and only resize.
            if (paddingCell == null)
            {
                paddingCell = new GameObject("Padding cell");
                paddingCell.transform.parent = listView.transform;
                paddingCell.transform.localPosition = Vector3.zero;
                paddingCell.transform.localScale = Vector3.one;
                paddingCell.layer = gameObject.layer;
                boxCollider = paddingCell.AddComponent<BoxCollider>();
                widget = paddingCell.AddComponent<UIWidget>();
                rbody = paddingCell.AddComponent<Rigidbody>();
                dragSV = paddingCell.AddComponent<UIDragScrollView>();
                listViewCell = paddingCell.AddComponent<FENRIREX.ListViewCell>();
            }
            else
            {
                boxCollider = paddingCell.GetComponent<BoxCollider>();
                widget = paddingCell.GetComponent<UIWidget>();
                rbody = paddingCell.GetComponent<Rigidbody>();
                dragSV = paddingCell.GetComponent<UIDragScrollView>();
                listViewCell = paddingCell.GetComponent<FENRIREX.ListViewCell>();
            }
            
            // Make the size of the cell to fit the whole screen
            float width = (720.0f / Screen.height) * (Screen.width - this.CellPrefab.width * 2.0f);
            
            boxCollider.size = new Vector3(width, this.CellPrefab.height, 1.0f);
            boxCollider.center = new Vector3(width/2.0f, this.CellPrefab.height*0.5f, 0.0f);
            widget.pivot = UIWidget.Pivot.TopLeft;
            widget.width = (int)(width);
            widget.height = (int)(this.CellPrefab.height);
            widget.autoResizeBoxCollider = true;
            rbody.isKinematic = true;
            rbody.useGravity = false;
            // Lets a drag on the padding cell scroll the list like any other cell.
            dragSV.scrollView = this.GetComponent<UIScrollView>();
            listViewCell.width=width;
            listViewCell.height=this.CellPrefab.height;
            return listViewCell;
        }
        
        StoreListViewCell cell = listView.DequeueOrCreateListViewCell(CellPrefab) as StoreListViewCell;
        
        // The numeric name is what Update, OnCellSelected and the icon callback use to map a cell
        // back to its item.
        cell.name = index.ToString();
        
        ShopItemInfoDTO shopItem = storeItems[index];

        // Set up the UI
        cell.Title = shopItem.Name;
        cell.Type = GetCategoryName(shopItem.Category);
        cell.IsSale = shopItem.IsSale;
        
        // Each load adds another entry to loadedIcons, which DidTransitionOut releases. A cell
        // reused for another item before its icon arrives keeps that item's icon.
        Singleton<AssetBundles>.Instance.LoadAsset(shopItem.IconAssetIdentifier, "Icons/", true, delegate(UnityEngine.Object asset) {
            loadedIcons.Add(shopItem.IconAssetIdentifier);
            
            UnityEngine.Texture texture = asset as UnityEngine.Texture;
            // The icon is applied only if the cell still carries this index, the index is still in
            // range, and the same item still sits there after any reload.
            if (cell.name == index.ToString() && index < storeItems.Count && storeItems[index] == shopItem)
                cell.Icon = texture;
        });

        return cell;
    }
    
    protected override void OnCellSelected(FENRIREX.ListView listView, FENRIREX.ListViewCell cell)
    {
        // Only item cells carry numeric names. A tap on the padding cell selects nothing.
        int index = -1;
        if (!int.TryParse(cell.gameObject.name, out index))
            return;
        // Scrolls the tapped cell toward the reference point. Update then selects it once it is
        // the nearest cell.
        this.ScrollToIndex(index, true);
    }
#endregion // List
}
