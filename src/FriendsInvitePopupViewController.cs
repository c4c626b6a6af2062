/*
 * Shows a fading popup that lists friends with a search box and per-row challenge or invite
 * buttons. The ListView pulls its row count, cell size and cells through handlers hooked up in
 * Start. Every rebuild reads filteredFriends, which Show resets to the full list and Update
 * narrows whenever the search text changes. Each built cell is recorded under the friend's
 * facebookId and its icon is requested from ImageCache, so the finished-image notification can
 * find the cell and set the texture. Invites go out as Facebook app requests, with a spinner and
 * then an alert whose presence blocks closing the popup.
 */
using Facebook;
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

public class FriendsInvitePopupViewController : ViewController
{
    public BattleOpponentsViewController battleOpponentsViewController;
    public SongSelectionViewController songSelectionViewController;

    /// <summary>
    /// Loaded from personCellPrefabPath on first access through PersonCellPrefab and cached after
    /// that.
    /// </summary>
    private PersonListViewCell personCellPrefab;
	public string personCellPrefabPath;

    private List<FriendDTO> friends = new List<FriendDTO>();
    private List<FriendDTO> filteredFriends = new List<FriendDTO>();
    private ListView listView;
    private UIInput searchInput;
    private UILabel titleLable;
    private string currentSearchString;
    private bool showChallangeButton;
    private Dictionary<string, PersonListViewCell> cells = new Dictionary<string, PersonListViewCell>();

    private SpinnerPopupViewController spinner;
    private AlertPopupViewController alertPopup;

    private string panelCallLocation;

    /// <summary>
    /// The loaded resource is cast to GameObject, so the path must name a prefab that carries a
    /// PersonListViewCell.
    /// </summary>
    private PersonListViewCell PersonCellPrefab
    {
        get
        {
            if (personCellPrefab == null)
            {
				UnityEngine.Object playerCellPrefab = Resources.Load(this.personCellPrefabPath);
				GameObject playerCellPrefabGameObject = (GameObject) playerCellPrefab;
                personCellPrefab = playerCellPrefabGameObject.GetComponent<PersonListViewCell>();
            }

            return personCellPrefab;
        }
    }

    void Start()
    {
        NotificationCenter.AddObserver("NotificationImageCacheRequestFinished", OnImageRequestFinished);


        listView = FindChildWithName<ListView>("tbl_friends_list");
        listView.numberOfRowsForListView += NumberOfRowsForListView;
        listView.sizeForCell += SizeForCell;
        listView.cellForRowAtIndex += CellForRowAtIndex;
        listView.onCellSelected += OnCellSelected;

        searchInput = FindChildWithName<UIInput>("txt_name");

        cancelElement = FindChildWithName<FENRIREX.InteractableElement>("btn_close");

        // Builds the list once Start has run. Show skips UpdateList while listView is still unset,
        // so a Show called before Start is rendered here.
        listView.UpdateList();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        NotificationCenter.RemoveObserver(this);
    }

    public void Show(List<FriendDTO> friends, string title, bool showChallangeButton, string panelCallLocation)
    {
        this.showChallangeButton = showChallangeButton;
        // cells maps Facebook ids to visible cells for icon delivery. It is cleared before each
        // rebuild, so only the cells now listed get icons.
        cells.Clear();

        this.friends = friends;
        // Both fields refer to the same list until Update produces a filtered copy.
        this.filteredFriends = this.friends;

        if (listView != null)
        {
            listView.UpdateList();
        }

        gameObject.SetActive(true);

        titleLable = FindChildWithName<UILabel>("lbl_list_popup_title");
        titleLable.text = title;

        this.panelCallLocation = panelCallLocation;

        UIPanel panel = GetComponent<UIPanel>();
        // Starting from the current alpha lets Show interrupt a fade-out without a jump.
        StartCoroutine(FadeRoutine(panel.alpha, 1f));
    }

    public void Hide()
    {
        UIPanel panel = GetComponent<UIPanel>();
        StartCoroutine(FadeRoutine(panel.alpha, 0f));
    }

    /// <summary>
    /// Squared easing over 0.3 s: fading from 0 to 1, progress at 0.15 s is 0.5 and alpha is 0.25.
    /// Reaching zero or below deactivates the popup, which also stops Update from polling the
    /// search box.
    /// </summary>
    private IEnumerator FadeRoutine(float from, float to)
    {        
        float fadeTime = 0f;
        float duration = 0.3f;

        UIPanel panel = GetComponent<UIPanel>();
        panel.alpha = from;

        while (fadeTime < duration)
        {
            fadeTime += Time.deltaTime;
            float progress = fadeTime / duration;
            progress *= progress;
            panel.alpha = Mathf.Lerp(from, to, progress);
            yield return 0;
        }

        panel.alpha = to;

        if (to <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    private int NumberOfRowsForListView(ListView listView)
    {
        return filteredFriends.Count;
    }

    /// <summary>
    /// Every row uses the prefab's size.
    /// </summary>
    private Vector2 SizeForCell(ListView listView, int index)
    {
        return new Vector2(PersonCellPrefab.width, PersonCellPrefab.height);
    }

    private ListViewCell CellForRowAtIndex(ListView listView, int index)
    {
        // Cells are reused, so the row index and data are set again on every call; the button
        // handlers read elementTag as an index into filteredFriends.
        PersonListViewCell cell = listView.DequeueOrCreateListViewCell(PersonCellPrefab) as PersonListViewCell;
        cell.name = index.ToString();

        FriendDTO person = filteredFriends[index];

        cell.SetData(index, person, showChallangeButton);

        // Of two friends with the same facebookId, the later cell gets the icon.
        cells[person.facebookId] = cell;
        ImageCache.Instance.RequestImage(person.facebookId, person.iconURL, false);

        return cell;
    }

    private void OnCellSelected(ListView listView, ListViewCell cell)
    {
    }

    /// <summary>
    /// The image name is the facebookId passed to RequestImage, which is also the key into cells; a
    /// miss, such as a row cleared by a rebuild, leaves no cell to update.
    /// </summary>
    private void OnImageRequestFinished(Notification notification)
    {
        bool success = (bool)notification.Data["success"];
        if (success)
        {
            string imageName = (string) notification.Data["imageName"];
            Texture2D texture = notification.Data["image"] as Texture2D;

            PersonListViewCell cell;
            cells.TryGetValue(imageName, out cell);

            if (cell != null && cell.gameObject != null)
            {
                cell.Icon = texture;
            }
        }
        else
        {
            Debug.Log("Error downloading splash: " + notification.Data["error"].ToString());
        }
    }

    /// <summary>
    /// Polls the input every frame. Matching is a lowercase substring test, so an empty search
    /// keeps every friend.
    /// </summary>
    void Update()
    {
        string currentSearchString = searchInput.value;

        if (currentSearchString != this.currentSearchString)
        {
            cells.Clear();

            this.currentSearchString = currentSearchString;

            string lowerCaseSearchString = this.currentSearchString.ToLower();

            this.filteredFriends = friends.FindAll(f => f.name.ToLower().Contains(lowerCaseSearchString));

            listView.UpdateList();
        }
    }

    private void btn_cancel_small_OnClick()
    {
        searchInput.value = string.Empty;
    }

    private void btn_close_OnClick()
    {
        // Closing is ignored while an invite is in progress or its result alert is still open.
        if (spinner != null || alertPopup != null)
        {
            return;
        }

        AudioController.Play("Btn_Back");
        Hide();
    }

    private void btn_cell_challenge_OnClick(InteractableElement button)
    {
        int index = button.elementTag;
        FriendDTO friend = filteredFriends[index];

        // The popup fades out while the song selection view is set up to challenge this friend and
        // to return to the opponents view.
        Hide();

        songSelectionViewController.SetStartChallengeMode(friend);
        songSelectionViewController.backViewController = battleOpponentsViewController;

        battleOpponentsViewController.TransitionToViewController(songSelectionViewController, true);
        Singleton<FlurryController>.Instance.FacebookInvite(FlurryController.FacebookInviteAction.Challenge, this.panelCallLocation);
    }

    /// <summary>
    /// Any result without an error counts as a successful invite. The alert is kept in alertPopup
    /// until dismissed, which blocks btn_close.
    /// </summary>
    void AppRequestCallback(FBResult result)
    {
        if (spinner != null)
        {
            spinner.Hide();
            spinner = null;
        }

        if (result.Error == null)
        {
            alertPopup = AlertPopupViewController.CreatePopup();
            alertPopup.ShowWithMessages("MESSE-7", "Info", "Facebook", "Friend was invited to join Robot Dance Party", delegate(AlertPopupViewController alert)
            {
                alertPopup.Hide();
                alertPopup = null;
            });
        }
        else
        {
            alertPopup = AlertPopupViewController.CreatePopup();
            alertPopup.ShowWithMessages("ERROR-11", "Info", "Error", "Unable to invite facebook friend.", delegate(AlertPopupViewController alert)
            {
                alertPopup.Hide();
                alertPopup = null;
            });
        }
    }

    private void btn_cell_invite_OnClick(InteractableElement button)
    {
        // Reuses the spinner if one is already shown; AppRequestCallback hides it.
        if (spinner == null)
        {
            spinner = SpinnerPopupViewController.CreateSpinner();
            spinner.Show(string.Empty);
        }

        Hide();

        Singleton<FlurryController>.Instance.FacebookInvite(FlurryController.FacebookInviteAction.Invite, panelCallLocation);

        int index = button.elementTag;
        // The friend is read after Hide, but filteredFriends does not change until the search text
        // changes.
        FriendDTO friend = filteredFriends[index];

        string[] users = { friend.facebookId };

        FB.AppRequest("Come play this great game!", users, string.Empty, null, null, string.Empty, string.Empty, AppRequestCallback);
    }
 }
