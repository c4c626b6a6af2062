/*
 * Lists the friends who have the app as horizontally scrolled opponent cells. It keeps the cell
 * nearest a fixed screen point selected and shows that friend's name, win-loss record and picture
 * in a detail panel. LoadFriends fills both friend lists, ReloadList rebuilds the rows through the
 * list view callbacks, and each friend row asks the image cache for its picture;
 * OnImageRequestFinished later stores the texture and pushes it into the matching cell and the
 * large thumbnail. The textures and cells dictionaries are the state shared between row creation,
 * selection and image arrival. The challenge button hands the selected friend to song selection,
 * and the invite button either sends an app request or first upgrades the account, with a spinner
 * and alert popups blocking the back button meanwhile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Row i, for i below robotDancePartyFriends.Count, is that friend's cell; one more row past the
/// end is a single shared padding cell.
/// </summary>
public class BattleOpponentsViewController : HorizontalListViewController<OpponentListViewCell>
{
    public FENRIREX.ViewController backViewController;
    public SongSelectionViewController songSelectionViewController;
    public FriendsInvitePopupViewController battleInvitePopup;

    private const string friendsPopupTitle = "INVITE AND CHALLENGE";

	/// <summary>
	/// Every friend from the last load, including those without the app; this full list is what the
	/// invite popup receives.
	/// </summary>
	private List<FriendDTO> friends = new List<FriendDTO>();
    /// <summary>
    /// Subset of friends with hasApp set; row indexes, cell names and the selection in Update all
    /// index into this list.
    /// </summary>
    private List<FriendDTO> robotDancePartyFriends = new List<FriendDTO>();
    /// <summary>
    /// Compared by reference in SelectFriend, so handing it the same object again does nothing.
    /// </summary>
    private FriendDTO selectedFriend;

    /// <summary>
    /// Non-null only while a spinner is shown; ShowSpinner and HideSpinner keep at most one at a
    /// time.
    /// </summary>
    private SpinnerPopupViewController spinner;
 
    /// <summary>
    /// Maps a friend's picture id to the cell now showing it, so an arriving image can find its
    /// cell.
    /// </summary>
    private Dictionary<string, OpponentListViewCell> cells = new Dictionary<string, OpponentListViewCell>();

    /// <summary>
    /// Downloaded pictures by image name, read by SelectFriend to fill the large thumbnail without
    /// a new request.
    /// </summary>
    private Dictionary<string, UnityEngine.Texture> textures = new Dictionary<string, UnityEngine.Texture>();
    
    /// <summary>
    /// True while an account upgrade started from the invite button is pending; cleared by the
    /// upgrade callback or when the app resumes.
    /// </summary>
    private bool upgradingUser = false;
    
    /// <summary>
    /// Alert popups still open; while any is listed the back button is ignored. Each popup is
    /// removed in its own dismiss callback.
    /// </summary>
    private List<FENRIREX.ViewController> openPopups = new List<FENRIREX.ViewController>();
    /// <summary>
    /// Created on the first request for the padding row and reused by every later rebuild.
    /// </summary>
    private GameObject paddingCell;
    private static Predicate<FriendDTO> hasAppFilter = delegate(FriendDTO f)
    {
        return f.hasApp;
    };

    /// <summary>
    /// Replaces both lists with the given friends but does not rebuild the rows, so callers follow
    /// with ReloadList as OnGetFriends does. The no-friends panel is shown exactly when no friend
    /// has the app; three friends all with hasApp false leave the filtered list empty and show it.
    /// </summary>
    public void LoadFriends(UserFriendsDTO friendsDTO)
    {
        friends.Clear();
        friends.AddRange(friendsDTO.friends);
        this.robotDancePartyFriends = friends.FindAll(hasAppFilter);
        GameObject playWithFriendsPanel = FindChildWithName("no_friends_popup");
        if (playWithFriendsPanel != null)
        {
            playWithFriendsPanel.SetActive(this.robotDancePartyFriends.Count == 0);
        }

    }
    
    public override void Start()
    {
        // Registered before the first rebuild, so replies to picture requests made by the first
        // cells reach OnImageRequestFinished.
        NotificationCenter.AddObserver("NotificationImageCacheRequestFinished", OnImageRequestFinished);

        // ReloadList skips the rebuild while this is null, so it is looked up before the first
        // reload below.
        this.listView = this.FindChildWithName<FENRIREX.ListView>("tbl_select_battle");
                
        base.Start();
        
        this.cancelElement = this.FindChildWithName<FENRIREX.InteractableElement>("btn_back");
        
        this.ReloadList();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Unregisters so image notifications stop reaching this controller once it is destroyed.
        NotificationCenter.RemoveObserver(this);
    }
        
    /// <summary>
    /// Each time the panel is entered it retitles the menu, marks itself as the active panel and
    /// rebuilds the rows from the current friend lists.
    /// </summary>
    protected override void WillTransitionIn()
    {
        Hashtable data = new Hashtable();
        data.Add("title", "SELECT OPPONENT");
        NotificationCenter.PostNotification("NotificationSetMenuTitle", this, data);
        MainMenuViewController.currentActivePanel = this;

        this.ReloadList();


        // Same rule as in LoadFriends: the no-friends panel is shown only when no friend has the
        // app.
        GameObject playWithFriendsPanel = FindChildWithName("no_friends_popup");
        if (playWithFriendsPanel != null)
        {
            playWithFriendsPanel.SetActive(this.robotDancePartyFriends.Count == 0);
        }
    }
    
    /// <summary>
    /// Rebuilds rows only once the list view has been found, but always sets the detail panel to
    /// show only when some friend has the app.
    /// </summary>
    private void ReloadList()
    {
        if (this.listView != null)
        {
            // Textures and cell mappings are cleared before rebuilding, so only the cells now
            // listed get pictures.
            this.textures.Clear();
            this.cells.Clear();
            this.listView.UpdateList();
        }
        bool hasFriends = robotDancePartyFriends.Count > 0;

        GameObject selectedFriendInfoPanel = FindChildWithName("selected_battle_panel");
        if (selectedFriendInfoPanel != null)
        {
            selectedFriendInfoPanel.SetActive(hasFriends);
        }
    }
    
    /// <summary>
    /// Each frame, picks the numbered cell whose screen position is closest to a reference point
    /// and selects that friend; SelectFriend returns early when the friend is unchanged, so a still
    /// list causes no work there.
    /// </summary>
    public override void Update()
    {
        base.Update();


        // Reference point in a 720-pixel-tall layout, scaled to the real screen height: at 1440
        // pixels tall resMult is 2 and the point becomes (480, 1206).
        Vector3 center = new Vector3(240f, 603, 0.0f);
        float resMult = (float) UnityEngine.Screen.height / 720f;

        center *= resMult;
        
        int closestIndex = -1;
        // minDist starting at 0 does not matter, because the first candidate is taken
        // unconditionally while closestIndex is -1.
        float minDist = 0.0f;

        foreach (Transform t in listView.transform)
        {
            int index = -1;
            // Only children whose name parses as an integer are friend cells; the padding cell and
            // any other child are skipped.
            if (!int.TryParse(t.name, out index))
            {
                continue;
            }

            Vector3 pos = GUICamera.WorldToScreenPoint(t.position);
            Vector3 offset = pos - center;

            // Squared distances pick the same nearest cell as real distances without a square
            // root.
            if (closestIndex == -1 || (offset.sqrMagnitude < minDist))
            {
                closestIndex = index;
                minDist = offset.sqrMagnitude;
            }
        }

        // A cell number outside the current friend list selects nothing; with no numbered cells
        // closestIndex stays -1.
        if (closestIndex >= 0 && closestIndex < robotDancePartyFriends.Count)
        {
            selectedIndex = closestIndex;
            SelectFriend(robotDancePartyFriends[closestIndex]);
        }


    }
    
    /// <summary>
    /// Ignored while an alert popup or the spinner is open, so the panel is not left from
    /// underneath them.
    /// </summary>
    private void btn_back_OnClick()
    {
        if (this.openPopups.Count > 0 || this.spinner != null)
        {
            return;
        }
        
        AudioController.Play("Btn_Back");
        this.TransitionToViewController(this.backViewController, true);
    }
    
    
    // List view delegate methods
    protected override int NumberOfRowsForListView(FENRIREX.ListView listView)
    {
        // With no friends this still returns 1, the padding row alone.
        return robotDancePartyFriends.Count + 1; // add one for the padding cell
    }

    /// <summary>
    /// Friend rows use the prefab size; the padding row's width is 850 scaled by 720 over the
    /// screen height, e.g. 425 on a 1440-pixel-tall screen.
    /// </summary>
    protected override Vector2 SizeForCell(FENRIREX.ListView listView, int index)
    {
        if(index < robotDancePartyFriends.Count)
        {
           return new Vector2(CellPrefab.width, CellPrefab.height);
        } 
        // else add padding cell


        float width = 720f / UnityEngine.Screen.height * 850;
        return new Vector2(width, CellPrefab.height);
    }

    /// <summary>
    /// Rows past the friend list get the padding cell; other rows get a recycled or new opponent
    /// cell named by its row index, filled with the friend's name and record, registered in cells
    /// and given a picture request.
    /// </summary>
    protected override FENRIREX.ListViewCell CellForRowAtIndex(FENRIREX.ListView listView, int index)
    {
        if (index >= robotDancePartyFriends.Count)
        {

            BoxCollider box = null;
            UIWidget widget = null;
            Rigidbody rigidbody = null;
            UIDragScrollView dragScrollView = null;
            FENRIREX.ListViewCell cell = null;

            // The first use builds the padding object under the list, on this panel's layer, with
            // a collider, widget, rigidbody, drag-scroll and list cell component; later uses fetch
            // those same components.
            if (paddingCell == null)
            {
                paddingCell = new GameObject("Padding cell");
                paddingCell.transform.parent = listView.transform;
                paddingCell.transform.localPosition = Vector3.zero;
                paddingCell.transform.localScale = Vector3.one;
                paddingCell.layer = this.gameObject.layer;
                
                box = paddingCell.AddComponent<BoxCollider>();
                widget = paddingCell.AddComponent<UIWidget>();
                rigidbody = paddingCell.AddComponent<Rigidbody>();
                dragScrollView = paddingCell.AddComponent<UIDragScrollView>();
                cell = paddingCell.AddComponent<FENRIREX.ListViewCell>();
            }
            else
            {
                box = paddingCell.GetComponent<BoxCollider>();
                widget= paddingCell.GetComponent<UIWidget>();
                rigidbody= paddingCell.GetComponent<Rigidbody>();
                dragScrollView= paddingCell.GetComponent<UIDragScrollView>();
                cell = paddingCell.GetComponent<FENRIREX.ListViewCell>();
            }

            // If we have an extra cell at the end (padding cell) account for it in the padding here.
            // Set the padding so there is always the same amount of space at the end of the friends list
            // regardless of the number of friends on display.
            float padding = 720f / UnityEngine.Screen.height * (UnityEngine.Screen.width - (CellPrefab.width * 2));

            // Example: a 1280x720 screen and a 300-wide prefab give 720/720 * (1280 - 600) = 680
            // units of padding.
            box.size = new Vector3(padding, CellPrefab.height, 1);
            // The collider is centred at half the padding width, matching the widget's top-left
            // pivot.
            box.center = new Vector3(padding / 2, CellPrefab.height * 0.5f, 0);
            widget.pivot = UIWidget.Pivot.TopLeft;
            widget.width = (int)padding;
            widget.height = (int)CellPrefab.height;
            widget.autoResizeBoxCollider = true;
            // Kinematic and without gravity, so physics never moves the cell.
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
            // Dragging on the padding scrolls the scroll view on this panel's own object.
            dragScrollView.scrollView = GetComponent<UIScrollView>();
            
            cell.width = padding;
            cell.height = CellPrefab.height;
            return cell;
        }



        // The cell's name is its row index; Update and OnCellSelected parse it back to find the
        // friend.
        OpponentListViewCell friendCell = listView.DequeueOrCreateListViewCell(this.CellPrefab) as OpponentListViewCell;
        friendCell.name = index.ToString();
        
        FriendDTO friend = this.robotDancePartyFriends[index];
        friendCell.Name = friend.name;

        // The record against this friend is found by rdpId among the user's stored opponent
        // scores.
        UserBattleScoreDTO score = Singleton<GameParameters>.Instance.User.OpponentScores.Find(delegate(UserBattleScoreDTO o) {return o.OpponentUserId == friend.rdpId;});
        if (score == null)
        {
            // A friend with no stored record shows 00-00.
            friendCell.History = "00-00";
        }
        else
        {
            // Counts under 10 get a leading zero: 3 wins and 12 losses give 03-12.
            string battleHistory = (score.Wins > 9 ? score.Wins.ToString() : score.Wins.ToString("00"));
            battleHistory += "-";
            battleHistory += (score.Losses > 9 ? score.Losses.ToString() : score.Losses.ToString("00"));
            friendCell.History = battleHistory;
        }

        // A null id is replaced so it can serve as a dictionary key, since indexing a Dictionary
        // with a null key throws.
        if (friend.facebookId == null)
        {
            friend.facebookId = string.Empty;
        }
        
        // Keyed by picture id; of two friends with the same id, such as two with an empty id, the
        // later cell is kept.
        this.cells[friend.facebookId] = friendCell;
        
        // The id doubles as the image name, the key OnImageRequestFinished compares against cells
        // and the selected friend.
        Singleton<ImageCache>.Instance.RequestImage(
            friend.facebookId,
            string.Format("https://graph.facebook.com/{0}/picture?width=200&height=200", friend.facebookId),
            false);
        return friendCell;
    }

    /// <summary>
    /// Cell names are row indexes set in CellForRowAtIndex; the padding cell's name does not parse
    /// as one, so a tap on it does nothing. Otherwise the list scrolls to the tapped row, and
    /// Update selects it once it is nearest the reference point.
    /// </summary>
    protected override void OnCellSelected(FENRIREX.ListView listView, FENRIREX.ListViewCell cell)
    {
        // Cell names are row indexes set in CellForRowAtIndex; the padding cell's name does not
        // parse as one, so a tap on it selects nothing.
        int index = -1;
        if (!int.TryParse(cell.gameObject.name, out index))
        {
            return;
        }
        ScrollToIndex(index, true, false);
    }
    
    // Image cache delegate method
    private void OnImageRequestFinished(Notification notification)
    {
        // On success, caches the texture by image name, puts it on the large thumbnail if it
        // belongs to the selected friend, and sets it on the matching cell; on failure only logs.
        // Only cells registered since the last ReloadList are updated, because ReloadList clears
        // the map.
        bool success = (bool) notification.Data["success"];
        if (success)
        {
            string imageName = (string) notification.Data["imageName"];
            Texture2D image = notification.Data["image"] as Texture2D;
            this.textures[imageName] = image;

            if (this.selectedFriend != null && this.selectedFriend.facebookId == imageName)
            {
                UITexture thumbnailTexture = this.FindChildWithName<UITexture>("tex_thumbnail_large");
                if (thumbnailTexture != null)
                {
                    thumbnailTexture.mainTexture = image;
                }
            }

            // Update the cell if it's still visible
            if (this.cells.ContainsKey(imageName))
            {
                OpponentListViewCell cell = this.cells[imageName];
                // A null entry, or a cell Unity has already destroyed, compares equal to null and
                // is skipped.
                if (cell != null)
                {
                    cell.Icon = image;
                }
            }
        }
        else
        {
            Debug.Log("Error downloading splash: " + notification.Data["error"].ToString());
        }
    }
	

    /// <summary>
    /// Sound, labels and thumbnail change only when a different friend object arrives, since Update
    /// calls this every frame.
    /// </summary>
    private void SelectFriend(FriendDTO friend)
    {
        if (this.selectedFriend == friend)
        {
            return;
        }
        
        AudioController.Play("ScrollMenu");
        
        this.selectedFriend = friend;
        
        UILabel selectedNameLabel = this.FindChildWithName<UILabel>("lbl_opponent_selected_title");
        if (selectedNameLabel != null)
        {
            selectedNameLabel.text = friend.name;
        }
        
        UILabel historyLabel = this.FindChildWithName<UILabel>("lbl_battle_history");
        UserBattleScoreDTO score = Singleton<GameParameters>.Instance.User.OpponentScores.Find(delegate(UserBattleScoreDTO o) {return o.OpponentUserId == friend.rdpId;});
        if (score == null)
        {
            if (historyLabel != null)
            {
                historyLabel.text = "00-00";
            }
        }
        else
        {
            string battleHistory = (score.Wins > 9 ? score.Wins.ToString() : score.Wins.ToString("00"));
            battleHistory += "-";
            battleHistory += (score.Losses > 9 ? score.Losses.ToString() : score.Losses.ToString("00"));
            if (historyLabel != null)
            {
                historyLabel.text = battleHistory;
            }
        }

        // If the picture has not arrived yet the thumbnail is set to null, clearing the previous
        // friend's picture; OnImageRequestFinished fills it in later.
        Texture image = null;
        UITexture thumbnailTexture = this.FindChildWithName<UITexture>("tex_thumbnail_large");
        if (this.textures.ContainsKey(friend.facebookId))
        {
            image = this.textures[friend.facebookId];
        }
        
        if (thumbnailTexture != null)
        {
            thumbnailTexture.mainTexture = image;
        }
    }
    
    /// <summary>
    /// A second call while a spinner is shown keeps the first spinner and its message.
    /// </summary>
    private void ShowSpinner(string message)
    {
        if (this.spinner != null)
        {
            return;
        }
        
        this.spinner = SpinnerPopupViewController.CreateSpinner();
        this.spinner.Show(message);
    }

    /// <summary>
    /// Does nothing when no spinner is shown, so callers hide it without checking.
    /// </summary>
    private void HideSpinner()
    {
        if (this.spinner == null)
        {
            return;
        }
        
        this.spinner.Hide();
        this.spinner = null;
    }
    
    /// <summary>
    /// Needs a selected friend; song selection is put in challenge mode against that friend and
    /// told to return here.
    /// </summary>
    private void btn_challenge_OnClick()
    {
        if (this.selectedFriend != null)
        {            
            this.songSelectionViewController.SetStartChallengeMode(this.selectedFriend);
            this.songSelectionViewController.backViewController = this;
            this.TransitionToViewController(this.songSelectionViewController, true);
        }
        else
        {
            AudioController.Play("Failed");
        }
    }
    
    /// <summary>
    /// Upgraded users send the app request at once; others start an upgrade whose callback sends
    /// it, and the spinner is shown only if UpgradeUser returns true.
    /// </summary>
    private void btn_invite_OnClick()
    {
        if (Singleton<GameParameters>.Instance.User.IsUpgraded)
        {
            ExternalBackGroundPopup.FaceBookAppRequest("Come play this great game!", null);
        }
        else
        {
            this.upgradingUser = true;
            if (UserDAL.UpgradeUser(this.OnUpgradeUser))
            {
                this.ShowSpinner("LOADING");
            }
        }
    }
    
    // For dealing with showing user confirmation dialog when going through invite friends action
    // after signing in using facebook
    private void OnApplicationPause(bool paused)
    {
        // When the app resumes during a pending upgrade the spinner is removed and the flag
        // cleared, which also lets the back button work again.
        if (!paused)
        {
            if (this.upgradingUser)
            {
                this.HideSpinner();
                this.upgradingUser = false;
            }
        }
    }

    /// <summary>
    /// A null result and an unsuccessful one both hide the spinner and show the same alert, tracked
    /// in openPopups until dismissed; success sets the account type, refreshes user data and sends
    /// the app request.
    /// </summary>
    private void OnUpgradeUser(Result result)
    {
        this.upgradingUser = false;
        
        if (result == null)
        {
            this.HideSpinner();
            AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
            this.openPopups.Add(alert);
            // The dismiss callback hides the popup and drops it from openPopups, so the back
            // button works again once none remain.
            alert.ShowWithMessages("ERROR-5", "FRIENDS UNAVAILABLE", "ERROR", "Could not upgrade your account with facebook.", delegate(AlertPopupViewController popup){
                popup.Hide();
                if (this.openPopups.Contains(popup))
                {
                    this.openPopups.Remove(popup);
                }
                
                });
            return;
        }
        
        if (result.Success)
        {
            this.HideSpinner();
            Singleton<GameParameters>.Instance.User.accountType = "facebook";
            Singleton<GameParameters>.Instance.User.UpdateUserData(true, false);
            ExternalBackGroundPopup.FaceBookAppRequest("Come play this great game!", null);
        }
        else
        {
            this.HideSpinner();
            AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
            this.openPopups.Add(alert);
            alert.ShowWithMessages("ERROR-5", "FRIENDS UNAVAILABLE", "ERROR", "Could not upgrade your account with facebook.", delegate(AlertPopupViewController popup){
                popup.Hide();
                if (this.openPopups.Contains(popup))
                {
                    this.openPopups.Remove(popup);
                }
                
                });
        }
    }
    
    /// <summary>
    /// Hides any spinner first. On success it rebuilds both friend lists and the rows, then shows
    /// the invite popup with the full friend list, not only friends with the app; on failure the
    /// alert includes the result's error message.
    /// </summary>
    internal void OnGetFriends(Result result)
    {
        this.HideSpinner();
        if (result.Success)
        {
            UserFriendsDTO friendsDTO = result.GetData<UserFriendsDTO>();
            this.LoadFriends(friendsDTO);
            this.ReloadList();
            this.battleInvitePopup.Show(this.friends, friendsPopupTitle, true, "battle");
        }
        else
        {
            AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
            this.openPopups.Add(alert);
            alert.ShowWithMessages("ERROR-6", "FRIENDS UNAVAILABLE", "ERROR", "Something went wrong retrieving your friends:\n" + result.ErrorInfo.Message, delegate(AlertPopupViewController popup){
                popup.Hide();
                if (this.openPopups.Contains(popup))
                {
                    this.openPopups.Remove(popup);
                }
                
                });
        }
    }
}
