/*
 * Drives a horizontally scrolling song picker. Start finds the UI children and fills danceList,
 * and each Update picks whichever numbered cell lies nearest a fixed screen point; SelectDance
 * then shows that dance's labels, stars, lock state, affinity icon and a looping audio preview.
 * The play path runs from btn_play_OnClick through CheckSongAsset and an optional bundle download
 * watched by DonwloadProgress to DanceDAL.StartDance, whose callback spends battery and loads the
 * dance scene, while btn_challenge_OnClick requests a friend match instead. selectedDance,
 * clickedDance, danceClipCount, spinner and openPopups are shared across these paths, and an open
 * spinner or alert makes the back button do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FENRIREX;
using UnityEngine;

public class SongSelectionViewController : HorizontalListViewController<DanceListViewCell>
{
	/// <summary>
	/// Groups the widget and three labels of one row in the friend score panel; Start builds three
	/// of these from children whose names end in 0, 1 and 2.
	/// </summary>
	private class FriendScoreWidget
	{
		public UIWidget Widget;

		public UILabel NameLabel;

		public UILabel RankLabel;

		public UILabel ScoreLabel;
	}

	public class FriendScoreTempDTO
	{
		public string FriendId
		{
			get;
			set;
		}

		public string FacebookID
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public int Level
		{
			get;
			set;
		}

		public List<DanceHighScores> DanceScoresList
		{
			get;
			set;
		}
	}

	private const string friendsPopupTitle = "INVITE";

	private const float scrollTimePerCell = 0.6f;

	public FENRIREX.ViewController backViewController;

	public BattleViewController battleViewController;

	public SwitchRobotViewController switchRobotViewController;

	public FriendsInvitePopupViewController battleInvitePopup;

	public GarageSpacePopupViewController garageSpacePopupViewController;

	public StoreViewController storeViewController;

	public JunkyardViewController junkyardViewController;

	public RateAppPopupViewController rateAppPopupViewController;

	public BatteryPopupViewController batteryPopupViewController;

	/// <summary>
	/// Songs currently listed, in GameInfo.Dances order and rebuilt by ReloadList. A row index
	/// equals a position in this list, and one extra padding row follows the last dance.
	/// </summary>
	private List<DanceInfoDTO> danceList = new List<DanceInfoDTO>();

	/// <summary>
	/// The dance nearest the list's focus point, set by SelectDance from Update. WillTransitionIn
	/// resets it to null so that the next Update selects again and refreshes the panel.
	/// </summary>
	private DanceInfoDTO selectedDance;

	/// <summary>
	/// The dance the play button committed to. It holds steady while the download and start
	/// requests run, even if the player scrolls, and every failure path sets it back to null.
	/// </summary>
	private DanceInfoDTO clickedDance;

	/// <summary>
	/// Seconds PlaySongPreview waits before loading a clip when fadeOut is true. A newer call
	/// during that wait bumps danceClipCount, so the older run stops after its load without
	/// playing.
	/// </summary>
	public float danceSelectionMusicStartDelta = 0.5f;

	/// <summary>
	/// Length in seconds of each preview fade in and fade out, and also how long before PreviewEnd
	/// the fade out begins.
	/// </summary>
	public float musicFadeTime = 1f;

	private SelectableImageButton buttonEasy;

	private SelectableImageButton buttonMedium;

	private SelectableImageButton buttonHard;

	private UIPanel buttonChallenge;

	private UIPanel buttonPlay;

	private FriendDTO selectedFriend;

	public MenuTutorialViewController tutorialViewController;

	public Texture2D menuTutorialImage;

	private SpinnerPopupViewController spinner;

	private UISprite clubSprite;

	private UISprite popSprite;

	private UISprite streetSprite;

	private FriendScoreWidget[] friendScoreWidgets;

	/// <summary>
	/// The Music audio category looked up in Start. PlaySongPreview registers each loaded clip
	/// under it so that PlayMusic can find the clip by its identifier.
	/// </summary>
	private AudioCategory musicAudioCategory;

	/// <summary>
	/// Generation counter for previews: each PlaySongPreview run and the back button increment it,
	/// and a running preview stops once the value it captured is no longer current.
	/// </summary>
	private int danceClipCount;

	/// <summary>
	/// Alert popups still showing. Each alert's close handler removes its own entry, and any entry
	/// left here blocks the back button.
	/// </summary>
	private List<AlertPopupViewController> openPopups = new List<AlertPopupViewController>();

	/// <summary>
	/// Progress popup for a bundle download. CheckSongAsset creates it on first need, and it is set
	/// to null whenever it is hidden.
	/// </summary>
	private LoadingPopupViewController loadingPopup;

	/// <summary>
	/// The download started by CheckSongAsset; DonwloadProgress polls its Progress and
	/// CancelLoading cancels it.
	/// </summary>
	private AssetBundleDownloader assetBundleDownloader;

	/// <summary>
	/// True while an account upgrade is pending, so that resuming from a pause can clear the
	/// spinner even if OnUpgradeUser has not run.
	/// </summary>
	private bool upgradingUser;

	private List<FriendScoreTempDTO> friendScores;

	public GameObject SongUnlockedPrefab;

	/// <summary>
	/// A single blank cell, built once and reused for the extra last row, which gives the list room
	/// to scroll its final dance up to the focus point.
	/// </summary>
	private GameObject paddingCell;

	/// <summary>
	/// X coordinate of the focus point that Update measures cells against, in units for a screen
	/// 720 pixels high, before scaling.
	/// </summary>
	private float cellOffsetX = 260f;

	public override void Start()
	{
		// listView is assigned before base.Start runs. OnDestroy later removes this class's four
		// list callbacks from it.
		listView = FindChildWithName<ListView>("tbl_select_dance");
		base.Start();
		buttonEasy = FindChildWithName<SelectableImageButton>("btn_easy");
		buttonMedium = FindChildWithName<SelectableImageButton>("btn_medium");
		buttonHard = FindChildWithName<SelectableImageButton>("btn_hard");
		// The button matching the user's saved difficulty starts out selected.
		buttonEasy.IsSelected = Singleton<GameParameters>.Instance.User.SelectedDifficulty == Dance.Difficulty.Easy;
		buttonMedium.IsSelected = Singleton<GameParameters>.Instance.User.SelectedDifficulty == Dance.Difficulty.Medium;
		buttonHard.IsSelected = Singleton<GameParameters>.Instance.User.SelectedDifficulty == Dance.Difficulty.Hard;
		clubSprite = FindChildWithName<UISprite>("img_magnetism_icon_disco");
		popSprite = FindChildWithName<UISprite>("img_magnetism_icon_stage");
		streetSprite = FindChildWithName<UISprite>("img_magnetism_icon_street");
		// All three affinity icons start hidden; SelectDance shows the one that matches the chosen
		// dance's AffinityType.
		clubSprite.gameObject.SetActive(false);
		popSprite.gameObject.SetActive(false);
		streetSprite.gameObject.SetActive(false);
		cancelElement = FindChildWithName<InteractableElement>("btn_back");
		// Three rows, found by the suffixes 0 to 2, so at most three friend scores can show.
		friendScoreWidgets = new FriendScoreWidget[3];
		for (int i = 0; i < friendScoreWidgets.Length; i++)
		{
			friendScoreWidgets[i] = new FriendScoreWidget
			{
				Widget = FindChildWithName<UIWidget>("playername_" + i),
				NameLabel = FindChildWithName<UILabel>("lbl_playername_name_" + i),
				RankLabel = FindChildWithName<UILabel>("lbl_playername_rank_" + i),
				ScoreLabel = FindChildWithName<UILabel>("lbl_playername_score_" + i)
			};
		}
		musicAudioCategory = AudioController.GetCategory("Music");
		// Passing true makes ReloadList scroll to the user's saved dance, if there is one, and
		// start its preview without the usual delay.
		ReloadList(true);
		if (rateAppPopupViewController.IsRateAppPopupAvailable)
		{
			rateAppPopupViewController.Show();
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Removes the callbacks from listView so the list no longer calls into this destroyed
		// controller.
		listView.numberOfRowsForListView -= NumberOfRowsForListView;
		listView.sizeForCell -= SizeForCell;
		listView.cellForRowAtIndex -= CellForRowAtIndex;
		listView.onCellSelected -= OnCellSelected;
	}

	/// <summary>
	/// selectedFriend decides whether ReloadList lists only battle-allowed dances and whether
	/// SetButtons and SelectDance show the challenge button or the play button.
	/// </summary>
	public void SetStartChallengeMode(FriendDTO friend)
	{
		selectedFriend = friend;
	}

	public void SetSongSelectMode()
	{
		selectedFriend = null;
	}

	/// <summary>
	/// Shows either the play panel or the challenge panel depending on selectedFriend. Both panels
	/// are looked up again on every call, and a missing one is skipped.
	/// </summary>
	private void SetButtons()
	{
		buttonChallenge = FindChildWithName<UIPanel>("button_challenge");
		buttonPlay = FindChildWithName<UIPanel>("button_play");
		if (selectedFriend == null)
		{
			if (buttonChallenge != null)
			{
				buttonChallenge.gameObject.SetActive(false);
			}
			if (buttonPlay != null)
			{
				buttonPlay.gameObject.SetActive(true);
			}
		}
		else
		{
			if (buttonChallenge != null)
			{
				buttonChallenge.gameObject.SetActive(true);
			}
			if (buttonPlay != null)
			{
				buttonPlay.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Stores the fetched friend scores globally, then refreshes the friend panel if a dance is
	/// already selected. If none is selected yet, the next SelectDance reads the stored list.
	/// </summary>
	private void GetFriendSongScoresCallback(Result result)
	{
		if (result.Success)
		{
			FriendScoreListDTO data = result.GetData<FriendScoreListDTO>();
			Singleton<GameParameters>.Instance.ParseFriendScores(data.friendScoreDTOs);
			if (selectedDance != null)
			{
				UpdateFriendScoreWidget(selectedDance.ID, Singleton<GameParameters>.Instance.User.SelectedDifficulty);
			}
		}
		else
		{
			Debug.Log("Friend scores could not be read.");
		}
	}

	protected override void WillTransitionIn()
	{
		SetButtons();
		Hashtable titleData = new Hashtable();
		titleData.Add("title", "DANCE SELECTION");
		NotificationCenter.PostNotification("NotificationSetMenuTitle", this, titleData);
		MainMenuViewController.currentActivePanel = this;
		Hashtable roomData = new Hashtable();
		roomData.Add("room", RoomsController.RoomType.Room_Entrance);
		NotificationCenter.PostNotification("NotificationRoomSetRoom", this, roomData);
		// The friend score fetch is asynchronous, and its callback refreshes the panel for
		// whatever dance is selected by the time it returns.
		LeaderBoardDAL.GetFriendSongScores(GetFriendSongScoresCallback);
		// Clearing the selection makes the next Update call SelectDance even for the dance already
		// centered, so the labels, preview and highlights are all rebuilt.
		selectedDance = null;
		switchRobotViewController.ShowCircuitBoard();
		switchRobotViewController.ShowCircuitBoard();
	}

	protected override void DidTransitionIn()
	{
		base.DidTransitionIn();
		// The tutorial shows when the flag is missing or zero. The flag is set only when a
		// tutorial controller exists, so without one the check repeats on every entry.
		if (!PlayerPrefs.HasKey("songSelectionTutorialDone") || PlayerPrefs.GetInt("songSelectionTutorialDone") == 0)
		{
			if (tutorialViewController != null)
			{
				Debug.Log("Show tutorial");
				tutorialViewController.ShowTutorial("TUTORIAL", "HOW TO PLAY", menuTutorialImage, this);
				PlayerPrefs.SetInt("songSelectionTutorialDone", 1);
			}
		}
		User user = Singleton<GameParameters>.Instance.User;
		// Unlock animations run only when there are newly unlocked songs; UnlockSongs empties the
		// list when it finishes.
		if (user.newSongs.Count > 0)
		{
			StartCoroutine("UnlockSongs");
		}
		if (selectedDance != null)
		{
			switchRobotViewController.StartHighlightAffinityParts(selectedDance.AffinityType);
		}
	}

	private IEnumerator UnlockSongs()
	{
		User user = Singleton<GameParameters>.Instance.User;
		// Each new song is looked up by ID in the full dance table. A song that is absent from
		// danceList gets IndexOf -1 and is skipped without an animation.
		foreach (int id in user.newSongs)
		{
			DanceInfoDTO dance = Singleton<GameParameters>.Instance.GameInfo.Dances.Find((DanceInfoDTO x) => x.ID == id);
			int danceIndex = danceList.IndexOf(dance);
			if (danceIndex >= 0)
			{
				// Scrolls with animation to the new song, then waits one frame at a time until the
				// transition ends, so the selection settles on that song before the lock animation
				// plays.
				ScrollToIndex(danceIndex, true, false);
				do
				{
					yield return null;
				}
				while (IsTransitioning);
				DanceListViewCell cell = (DanceListViewCell)listView.DequeueOrCreateListViewCell(CellPrefab);
				CellForRowAtIndex(listView, danceIndex);
				// Each song's animation finishes before the next song is scrolled to.
				yield return StartCoroutine(UnlockSongAnimation(dance));
			}
		}
		// newSongs is cleared only after all animations, because IsDanceLocked reads it while they
		// play. If the selection then ends up on a locked song, it falls back to the first dance.
		user.newSongs.Clear();
		if (selectedDance != null && IsDanceLocked(selectedDance))
		{
			SelectDance(danceList[0]);
		}
	}

	private IEnumerator UnlockSongAnimation(DanceInfoDTO dance)
	{
		yield return new WaitForSeconds(0.2f);
		User user = Singleton<GameParameters>.Instance.User;
		// Each frame subtracts from the current position, so the drop accumulates. At 60 frames
		// per second about 49 frames run and the icon sinks about 165 units in total. Alpha falls
		// with the square of progress: at 0.4 seconds the progress is 0.5, its square is 0.25, and
		// alpha is 0.75.
		float lockFallDuration = 0.8f;
		float timePassed = 0f;
		float fallDistance = 10f;
		UISprite lockedIcon = FindChildWithName<UISprite>("img_locked_icon_large");
		lockedIcon.alpha = 1f;
		Vector3 oldPos = lockedIcon.transform.localPosition;
		// The particle burst is parented to the lock icon and placed at its center. Its render
		// queue is raised by 100 so it renders later, and it is destroyed after one second.
		GameObject songUnlockedParticlesGameObject = UnityEngine.Object.Instantiate(SongUnlockedPrefab) as GameObject;
		songUnlockedParticlesGameObject.transform.parent = lockedIcon.transform;
		songUnlockedParticlesGameObject.transform.localPosition = Vector3.zero;
		songUnlockedParticlesGameObject.renderer.material.renderQueue += 100;
		UnityEngine.Object.Destroy(songUnlockedParticlesGameObject, 1f);
		AudioController.Play("StarBurst");
		while (timePassed <= lockFallDuration)
		{
			float progress = timePassed / lockFallDuration;
			progress *= progress;
			Vector3 lockPos = lockedIcon.transform.localPosition;
			lockedIcon.transform.localPosition = new Vector3(lockPos.x, lockPos.y - fallDistance * progress, lockPos.z);
			lockedIcon.alpha = 1f - progress;
			timePassed += Time.deltaTime;
			yield return 0;
		}
		// Hides the icon, then restores its alpha and starting position so that the next
		// SelectDance shows it the same way again.
		lockedIcon.gameObject.SetActive(false);
		lockedIcon.alpha = 1f;
		lockedIcon.transform.localPosition = oldPos;
		yield return 0f;
	}

	protected override void WillTransitionOut()
	{
		base.WillTransitionOut();
		switchRobotViewController.StopHighlightAffinityParts();
		switchRobotViewController.HideCircuitBoard();
		// Removes every notification observer registration this controller holds.
		NotificationCenter.RemoveObserver(this);
	}

	private void ReloadList(bool playPreview)
	{
		// In challenge mode only dances allowed in battle are listed. In both modes hidden dances
		// are left out and the order follows GameInfo.Dances.
		if (selectedFriend != null)
		{
			danceList = Singleton<GameParameters>.Instance.GameInfo.Dances.FindAll((DanceInfoDTO x) => x.IsVisibleInMenu && x.IsAllowedInBattle);
		}
		else
		{
			danceList = Singleton<GameParameters>.Instance.GameInfo.Dances.FindAll((DanceInfoDTO x) => x.IsVisibleInMenu);
		}
		listView.UpdateList();
		// With playPreview true and a saved dance, the list jumps to it without animation and the
		// preview starts at once, because fadeOut false skips the delay. Otherwise the first
		// listed dance becomes the saved dance, and danceList[0] throws if no dance is listed.
		if (Singleton<GameParameters>.Instance.User.SelectedDance != null && playPreview)
		{
			int scrollToIndex = danceList.IndexOf(Singleton<GameParameters>.Instance.User.SelectedDance);
			ScrollToIndex(scrollToIndex, false, false);
			UpdateButtonSelectionState();
			// Stopping by name first ends any earlier preview coroutine that was started by name,
			// so only one named preview loop runs.
			StopCoroutine("PlaySongPreview");
			StartCoroutine("PlaySongPreview", false);
		}
		else
		{
			Singleton<GameParameters>.Instance.User.SelectedDance = danceList[0];
		}
	}

	private void AnimateAffinityIcon()
	{
		if (selectedDance == null)
		{
			return;
		}
		User user = Singleton<GameParameters>.Instance.User;
		RobotAffinityConfiguration currentRobotAffinityConfiguration = user.GetCurrentRobotAffinityConfiguration();
		// True when any of the five parts of the current robot lists the selected dance's
		// affinity.
		bool hasMatchingPart = false;
		if (currentRobotAffinityConfiguration.Legs.Affintys.Contains(selectedDance.AffinityType))
		{
			hasMatchingPart = true;
		}
		if (currentRobotAffinityConfiguration.Torso.Affintys.Contains(selectedDance.AffinityType))
		{
			hasMatchingPart = true;
		}
		if (currentRobotAffinityConfiguration.ArmLeft.Affintys.Contains(selectedDance.AffinityType))
		{
			hasMatchingPart = true;
		}
		if (currentRobotAffinityConfiguration.ArmRight.Affintys.Contains(selectedDance.AffinityType))
		{
			hasMatchingPart = true;
		}
		if (currentRobotAffinityConfiguration.Head.Affintys.Contains(selectedDance.AffinityType))
		{
			hasMatchingPart = true;
		}
		if (hasMatchingPart)
		{
			// Pulses the icons with the same curve the robot highlight uses. Time.time wraps at
			// the time of the last key: with a 2-second curve at time 5.5, the curve is read at
			// 1.5 / 2 = 0.75.
			AnimationCurve animationCurve = switchRobotViewController.highlightCurve;
			float curveLength = animationCurve.keys[animationCurve.length - 1].time;
			float loopTime = Time.time % curveLength;
			float alpha = animationCurve.Evaluate(loopTime / curveLength);
			Color color = new Color(1f, 1f, 1f, alpha);
			clubSprite.color = color;
			popSprite.color = color;
			streetSprite.color = color;
		}
		else
		{
			// Without a matching part the icons stay fully opaque white.
			clubSprite.color = Color.white;
			popSprite.color = Color.white;
			streetSprite.color = Color.white;
		}
	}

	public override void Update()
	{
		base.Update();
		// Focus point in screen pixels is (cellOffsetX, 603) on a screen 720 pixels high and is
		// scaled by screen height. For example, 1080 pixels gives a factor of 1.5 and a point of
		// (390, 904.5).
		Vector3 center = new Vector3(cellOffsetX, 603f, 0f);
		float resMult = (float)Screen.height / 720f;
		center *= resMult;
		int closestIndex = -1;
		float minDist = 0f;
		// Only children named with an integer are dance cells, and the padding cell's name fails
		// the parse. The cell with the smallest squared screen distance wins, and the first parsed
		// child sets the starting minDist.
		foreach (Transform child in listView.transform)
		{
			int index = -1;
			if (!int.TryParse(child.name, out index))
			{
				continue;
			}
			Vector3 pos = GUICamera.WorldToScreenPoint(child.position);
			Vector3 offset = pos - center;
			if (closestIndex == -1 || offset.sqrMagnitude < minDist)
			{
				closestIndex = index;
				minDist = offset.sqrMagnitude;
			}
		}
		// The selection changes only while IsTransitioning is false. SelectDance runs only when
		// the nearest dance differs from the current one, so its sound and preview restart once
		// per change.
		if (closestIndex >= 0 && closestIndex < danceList.Count && !IsTransitioning)
		{
			selectedIndex = closestIndex;
			DanceInfoDTO danceInfoDTO = danceList[closestIndex];
			if (selectedDance != danceInfoDTO)
			{
				SelectDance(danceInfoDTO);
			}
		}
		AnimateAffinityIcon();
	}

	protected override int NumberOfRowsForListView(ListView listView)
	{
		// One row more than there are dances, because the last row is the padding cell.
		return danceList.Count + 1;
	}

	protected override Vector2 SizeForCell(ListView listView, int index)
	{
		// Dance rows use the prefab size. The padding row's width is 850 scaled by 720 over screen
		// height, which gives 637.5 on a screen 960 pixels high.
		if (index < danceList.Count)
		{
			return new Vector2(CellPrefab.width, CellPrefab.height);
		}
		float width = 720f / (float)Screen.height * 850f;
		return new Vector2(width, CellPrefab.height);
	}

	protected override ListViewCell CellForRowAtIndex(ListView listView, int index)
	{
		// Rows past the dances get the shared padding cell. It is built on first use with a
		// collider, a widget, a kinematic rigidbody and a drag-scroll component, so dragging on it
		// still scrolls the list.
		if (index >= danceList.Count)
		{
			BoxCollider boxCollider = null;
			UIWidget widget = null;
			Rigidbody rigidbody = null;
			UIDragScrollView dragScrollView = null;
			ListViewCell listViewCell = null;
			if (paddingCell == null)
			{
				paddingCell = new GameObject("Padding cell");
				paddingCell.transform.parent = listView.transform;
				paddingCell.transform.localPosition = Vector3.zero;
				paddingCell.transform.localScale = Vector3.one;
				paddingCell.layer = base.gameObject.layer;
				boxCollider = paddingCell.AddComponent<BoxCollider>();
				widget = paddingCell.AddComponent<UIWidget>();
				rigidbody = paddingCell.AddComponent<Rigidbody>();
				dragScrollView = paddingCell.AddComponent<UIDragScrollView>();
				listViewCell = paddingCell.AddComponent<ListViewCell>();
			}
			else
			{
				boxCollider = paddingCell.GetComponent<BoxCollider>();
				widget = paddingCell.GetComponent<UIWidget>();
				rigidbody = paddingCell.GetComponent<Rigidbody>();
				dragScrollView = paddingCell.GetComponent<UIDragScrollView>();
				listViewCell = paddingCell.GetComponent<ListViewCell>();
			}
			// Padding width is the screen width minus two cell widths, converted to units for a
			// screen 720 pixels high. For example, 1280x720 with cells 300 wide gives 680.
			float padding = 720f / (float)Screen.height * ((float)Screen.width - CellPrefab.width * 2f);
			boxCollider.size = new Vector3(padding, CellPrefab.height, 1f);
			boxCollider.center = new Vector3(padding / 2f, CellPrefab.height * 0.5f, 0f);
			widget.pivot = UIWidget.Pivot.TopLeft;
			widget.width = (int)padding;
			widget.height = (int)CellPrefab.height;
			widget.autoResizeBoxCollider = true;
			rigidbody.isKinematic = true;
			rigidbody.useGravity = false;
			dragScrollView.scrollView = base.GetComponent<UIScrollView>();
			listViewCell.width = padding;
			listViewCell.height = CellPrefab.height;
			return listViewCell;
		}
		DanceListViewCell danceListViewCell = listView.DequeueOrCreateListViewCell(CellPrefab) as DanceListViewCell;
		// The cell's name carries its row index, which Update and OnCellSelected parse back.
		danceListViewCell.name = index.ToString();
		DanceInfoDTO danceInfoDTO = danceList[index];
		danceListViewCell.Title = danceInfoDTO.Name;
		danceListViewCell.Genre = danceInfoDTO.Genre;
		danceListViewCell.Color = danceInfoDTO.AlbumColor;
		// A cell shows as locked while its dance is still in newSongs, which gives the unlock
		// animation a lock to remove.
		danceListViewCell.Locked = IsDanceLocked(danceInfoDTO);
		danceListViewCell.AffinityType = danceInfoDTO.AffinityType;
		return danceListViewCell;
	}

	protected override void OnCellSelected(ListView listView, ListViewCell cell)
	{
		// As in Update, the padding cell's name is no index, so a tap on it selects nothing.
		int scrollToIndex = -1;
		if (!int.TryParse(cell.gameObject.name, out scrollToIndex))
		{
			return;
		}
		// Tapping a dance scrolls it to the focus point with animation, and Update then selects
		// it.
		ScrollToIndex(scrollToIndex, true, false);
	}

	private bool IsDanceLocked(DanceInfoDTO dance)
	{
		User user = Singleton<GameParameters>.Instance.User;
		// A dance counts as locked if it is not unlocked yet, or if it was just unlocked and still
		// waits in newSongs for its animation.
		return user.newSongs.Contains(dance.ID) || !user.unlockedSongs.Contains(dance.ID);
	}

	private void SetLabel(string labelName, string text)
	{
		// A missing label is skipped without error.
		UILabel label = FindChildWithName<UILabel>(labelName);
		if (label != null)
		{
			label.text = text;
		}
	}

	private void SetStars(string starsParentName, int numStars)
	{
		// Shows the first numStars of the three stars, so 0 hides all of them and 3 or more shows
		// all. The parent must exist.
		UIWidget starsParent = FindChildWithName<UIWidget>(starsParentName);
		Transform star0 = starsParent.transform.FindChild("img_star_0");
		Transform star1 = starsParent.transform.FindChild("img_star_1");
		Transform star2 = starsParent.transform.FindChild("img_star_2");
		star0.gameObject.SetActive(numStars > 0);
		star1.gameObject.SetActive(numStars > 1);
		star2.gameObject.SetActive(numStars > 2);
	}

	private void SetActive(string childName, bool value)
	{
		// Unlike SetLabel, this method does not check for a missing child.
		Transform child = FindChildWithName<Transform>(childName);
		child.gameObject.SetActive(value);
	}

	private void SelectDance(DanceInfoDTO dance)
	{
		AudioController.Play("ScrollMenu");
		selectedDance = dance;
		// Each selection starts a new delayed preview. The new run bumps danceClipCount, which
		// ends any earlier preview loop.
		StartCoroutine("PlaySongPreview", true);
		User user = Singleton<GameParameters>.Instance.User;
		user.SelectedDance = dance;
		// If there is no stored score for this song, a new DanceHighScores supplies its default
		// values to the labels and stars.
		DanceHighScores danceHighScores = user.DanceScoresList.Find((DanceHighScores hs) => hs.SongID == dance.ID);
		if (danceHighScores == null)
		{
			danceHighScores = new DanceHighScores();
		}
		// A locked dance hides the difficulty buttons and battery cost, shows the required level,
		// and hides both the play and challenge buttons. An unlocked dance shows play or challenge
		// depending on selectedFriend.
		bool locked = IsDanceLocked(dance);
		SetLabel("lbl_dance_selected_title", dance.Name);
		SetLabel("lbl_dance_selected_genre", dance.Genre);
		SetLabel("lbl_battery_cost", dance.BatteryCost.ToString());
		SetLabel("lbl_level_to_unlock", dance.ExperienceRequirement.ToString());
		SetLabel("lbl_easy_score", danceHighScores.EasyHighScore.ToString());
		SetLabel("lbl_medium_score", danceHighScores.NormalHighScore.ToString());
		SetLabel("lbl_hard_score", danceHighScores.HardHighScore.ToString());
		SetStars("easy_star_ranking", danceHighScores.EasyStars);
		SetStars("medium_star_ranking", danceHighScores.NormalStars);
		SetStars("hard_star_ranking", danceHighScores.HardStars);
		UISprite lockedIcon = FindChildWithName<UISprite>("img_locked_icon_large");
		if (lockedIcon != null)
		{
			lockedIcon.gameObject.SetActive(locked);
		}
		SetActive("easy", !locked);
		SetActive("medium", !locked);
		SetActive("hard", !locked);
		SetActive("img_battery_cost_icon", !locked);
		SetActive("lbl_battery_cost", !locked);
		SetActive("btn_unlock", false);
		SetActive("lbl_level_to_unlock_label", locked);
		SetActive("lbl_level_to_unlock", locked);
		SetActive("button_play", !locked && selectedFriend == null);
		SetActive("button_challenge", !locked && selectedFriend != null);
		UISprite selectedBackground = FindChildWithName<UISprite>("img_dance_selected_bg");
		if (selectedBackground != null)
		{
			selectedBackground.color = dance.AlbumColorSelected;
		}
		// Runs after selectedDance is assigned, because CheckMagnetismTutorial reads it.
		CheckMagnetismTutorial();
		switchRobotViewController.StartHighlightAffinityParts(selectedDance.AffinityType);
		clubSprite.gameObject.SetActive(false);
		popSprite.gameObject.SetActive(false);
		streetSprite.gameObject.SetActive(false);
		// Only the icon matching AffinityType shows, and any other value leaves all three hidden.
		switch (selectedDance.AffinityType)
		{
		case "Club":
			clubSprite.gameObject.SetActive(true);
			break;
		case "Pop":
			popSprite.gameObject.SetActive(true);
			break;
		case "Street":
			streetSprite.gameObject.SetActive(true);
			break;
		}
		UpdateButtonSelectionState();
		UpdateFriendScoreWidget(dance.ID, Singleton<GameParameters>.Instance.User.SelectedDifficulty);
	}

	private void UpdateFriendScoreWidget(int danceId, Dance.Difficulty difficulty)
	{
		int intDifficulty = (int)difficulty;
		// Finds the stored friend score list for this song and difficulty, with the difficulty
		// enum compared as an int.
		FriendScoreListEntry friendScoreListEntry = Singleton<GameParameters>.Instance.FriendScoreList.Find((FriendScoreListEntry s) => s.SongId == danceId && s.Difficulty == intDifficulty);
		if (friendScoreListEntry != null && friendScoreListEntry.Entries.Count > 1)
		{
			UIWidget noFriendScores = FindChildWithName<UIWidget>("no_friend_scores");
			if (noFriendScores != null)
			{
				noFriendScores.gameObject.SetActive(false);
			}
			// Each row shows only if that many entries exist. The loop fills at most three rows
			// with a name and a score and leaves the rank blank.
			friendScoreWidgets[0].Widget.gameObject.SetActive(friendScoreListEntry.Entries.Count >= 1);
			friendScoreWidgets[1].Widget.gameObject.SetActive(friendScoreListEntry.Entries.Count >= 2);
			friendScoreWidgets[2].Widget.gameObject.SetActive(friendScoreListEntry.Entries.Count >= 3);
			for (int i = 0; i < friendScoreListEntry.Entries.Count && i < friendScoreWidgets.Count(); i++)
			{
				FriendScoreWidget friendScoreWidget = friendScoreWidgets[i];
				FriendScoreEntry friendScoreEntry = friendScoreListEntry.Entries[i];
				friendScoreWidget.NameLabel.text = friendScoreEntry.UserName;
				friendScoreWidget.RankLabel.text = string.Empty;
				friendScoreWidget.ScoreLabel.text = friendScoreEntry.Score.ToString();
			}
		}
		else
		{
			// Otherwise all rows hide and the no-scores placeholder shows in their place.
			friendScoreWidgets[0].Widget.gameObject.SetActive(false);
			friendScoreWidgets[1].Widget.gameObject.SetActive(false);
			friendScoreWidgets[2].Widget.gameObject.SetActive(false);
			UIWidget noFriendScores = FindChildWithName<UIWidget>("no_friend_scores");
			if (noFriendScores != null)
			{
				noFriendScores.gameObject.SetActive(true);
			}
		}
	}

	private void UpdateButtonSelectionState()
	{
		// For each button that exists, selection is recomputed from the saved difficulty and its
		// border is toggled. Once a dance is selected, the selected button is tinted with
		// AlbumColorSelected and the others with AlbumColor.
		if (buttonEasy != null)
		{
			buttonEasy.IsSelected = (Singleton<GameParameters>.Instance.User.SelectedDifficulty == Dance.Difficulty.Easy);
			SetActive("img_easy_selection_border", buttonEasy.IsSelected);
			if (selectedDance != null)
			{
				UISprite sprite = buttonEasy.GetComponent<UISprite>();
				sprite.color = ((!buttonEasy.IsSelected) ? selectedDance.AlbumColor : selectedDance.AlbumColorSelected);
			}
		}
		if (buttonMedium != null)
		{
			buttonMedium.IsSelected = (Singleton<GameParameters>.Instance.User.SelectedDifficulty == Dance.Difficulty.Medium);
			SetActive("img_medium_selection_border", buttonMedium.IsSelected);
			if (selectedDance != null)
			{
				UISprite sprite = buttonMedium.GetComponent<UISprite>();
				sprite.color = ((!buttonMedium.IsSelected) ? selectedDance.AlbumColor : selectedDance.AlbumColorSelected);
			}
		}
		if (buttonHard != null)
		{
			buttonHard.IsSelected = (Singleton<GameParameters>.Instance.User.SelectedDifficulty == Dance.Difficulty.Hard);
			SetActive("img_hrad_selection_border", buttonHard.IsSelected);
			if (selectedDance != null)
			{
				UISprite sprite = buttonHard.GetComponent<UISprite>();
				sprite.color = ((!buttonHard.IsSelected) ? selectedDance.AlbumColor : selectedDance.AlbumColorSelected);
			}
		}
	}

	private IEnumerator PlaySongPreview(bool fadeOut = true)
	{
		// Captures this run's generation. Any later call, or the back button, changes
		// danceClipCount and ends this run at its next check.
		danceClipCount++;
		int currentDanceCount = danceClipCount;
		if (fadeOut)
		{
			yield return new WaitForSeconds(danceSelectionMusicStartDelta);
		}
		// The dance is captured so the rest of the run keeps using it even if the selection moves.
		// Locked dances and dances without a clip play nothing.
		DanceInfoDTO currentSelectedDance = selectedDance;
		if (currentSelectedDance == null || IsDanceLocked(selectedDance) || string.IsNullOrEmpty(selectedDance.ClipAssetIdentifier))
		{
			yield break;
		}
		AudioClip danceClip = null;
		// Waits for the bundle load. The callback sets danceClip, which stays null if the asset is
		// not an AudioClip.
		yield return Singleton<AssetBundles>.Instance.LoadAsset(currentSelectedDance.ClipAssetIdentifier, "Dances/", true, delegate(UnityEngine.Object asset)
		{
			danceClip = (asset as AudioClip);
		});
		// If the load failed, or a newer selection arrived while loading, the current music fades
		// out and this run stops here.
		if (danceClip == null || currentDanceCount != danceClipCount)
		{
			AudioController.StopMusic(musicFadeTime);
			yield break;
		}
		AudioController.AddToCategory(musicAudioCategory, danceClip, currentSelectedDance.ClipAssetIdentifier);
		AudioObject musicObject = null;
		// Loops the preview: it starts at PreviewStart with a fade in, and fades out once it is
		// within musicFadeTime of PreviewEnd, waits out the fade, then starts again. With start
		// 30, end 60 and a 1-second fade, the fade out begins at 59.
		while (currentDanceCount == danceClipCount)
		{
			if (musicObject == null)
			{
				musicObject = AudioController.PlayMusic(currentSelectedDance.ClipAssetIdentifier);
				musicObject.audioTime = currentSelectedDance.PreviewStart;
				musicObject.FadeIn(musicFadeTime);
			}
			else if (musicObject.audioTime >= currentSelectedDance.PreviewEnd - musicFadeTime && !musicObject.isFadingOut)
			{
				musicObject.FadeOut(musicFadeTime);
				musicObject = null;
				yield return new WaitForSeconds(musicFadeTime);
			}
			yield return null;
		}
		// Once this run is superseded, the clip registered above is removed by its identifier.
		AudioController.RemoveAudioItem(currentSelectedDance.ClipAssetIdentifier);
	}

	private void CheckMagnetismTutorial()
	{
		// The tutorial state is -1 when unset, 0 once the player has left this screen or started a
		// dance, and 1 after the tip has shown; any positive value returns at once. The tip
		// appears only in state 0 and only when a part of the current robot matches the selected
		// dance's affinity, so it never shows on a first visit.
		int tutorialState = PlayerPrefs.GetInt("MagnetismTutorial", -1);
		if (tutorialState > 0)
		{
			return;
		}
		User user = Singleton<GameParameters>.Instance.User;
		RobotAffinityConfiguration currentRobotAffinityConfiguration = user.GetCurrentRobotAffinityConfiguration();
		for (int i = 0; i < currentRobotAffinityConfiguration.Length; i++)
		{
			if (currentRobotAffinityConfiguration[i].Affintys.Contains(selectedDance.AffinityType))
			{
				if (tutorialState == -1)
				{
					break;
				}
				AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
				openPopups.Add(alert);
				alert.ShowWithMessages("MESSE-14", "INFO", "TUTORIAL", "Some robot parts are better tuned for specific song types, indicated by the Song Type Icons. Be sure to use the right parts to earn the highest score possible!", delegate
				{
					alert.Hide();
					if (openPopups.Contains(alert))
					{
						openPopups.Remove(alert);
					}
				});
				PlayerPrefs.SetInt("MagnetismTutorial", 1);
				break;
			}
		}
	}

	public void btn_easy_OnClick()
	{
		AudioController.Play("Btn_Small");
		// Saves the difficulty on the user, re-tints the buttons and reloads the friend scores for
		// it. selectedDance must already be set, as it must for the medium and hard buttons below.
		Singleton<GameParameters>.Instance.User.SelectedDifficulty = Dance.Difficulty.Easy;
		UpdateButtonSelectionState();
		UpdateFriendScoreWidget(selectedDance.ID, Singleton<GameParameters>.Instance.User.SelectedDifficulty);
	}

	public void btn_medium_OnClick()
	{
		AudioController.Play("Btn_Small");
		Singleton<GameParameters>.Instance.User.SelectedDifficulty = Dance.Difficulty.Medium;
		UpdateButtonSelectionState();
		UpdateFriendScoreWidget(selectedDance.ID, Singleton<GameParameters>.Instance.User.SelectedDifficulty);
	}

	public void btn_hard_OnClick()
	{
		AudioController.Play("Btn_Small");
		Singleton<GameParameters>.Instance.User.SelectedDifficulty = Dance.Difficulty.Hard;
		UpdateButtonSelectionState();
		UpdateFriendScoreWidget(selectedDance.ID, Singleton<GameParameters>.Instance.User.SelectedDifficulty);
	}

	public void btn_back_OnClick()
	{
		if (openPopups.Count != 0 || spinner != null)
		{
			return;
		}
		// Bumping danceClipCount ends the running preview loop.
		danceClipCount++;
		AudioController.Play("Btn_Back");
		ScrollToIndex(0, false, false);
		// Clearing newSongs means IsDanceLocked no longer holds those songs back, and no unlock
		// animation plays for them later.
		Singleton<GameParameters>.Instance.User.newSongs.Clear();
		TransitionToViewController(backViewController, true);
		// Moves the tutorial state from unset to 0, which arms the affinity tip for later
		// selections.
		if (PlayerPrefs.GetInt("MagnetismTutorial", -1) == -1)
		{
			PlayerPrefs.SetInt("MagnetismTutorial", 0);
		}
	}

	public void btn_invite_OnClick()
	{
		// An upgraded user goes straight to the request. Any other user starts an upgrade, and the
		// spinner shows only if UpgradeUser reports that it started.
		if (Singleton<GameParameters>.Instance.User.IsUpgraded)
		{
			FB.AppRequest("Come play this great game!");
			return;
		}
		upgradingUser = true;
		if (UserDAL.UpgradeUser(OnUpgradeUser))
		{
			ShowSpinner("LOADING");
		}
	}

	private void OnApplicationPause(bool paused)
	{
		// On resume with an upgrade still pending, the spinner is cleared and the pending flag is
		// dropped. A later OnUpgradeUser still does its own handling.
		if (!paused && upgradingUser)
		{
			HideSpinner();
			upgradingUser = false;
		}
	}

	private void OnUpgradeUser(Result result)
	{
		HideSpinner();
		upgradingUser = false;
		// A null or failed result shows an alert. Success sets the account type, saves the user
		// data and sends the request.
		if (result == null || !result.Success)
		{
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			openPopups.Add(alert);
			alert.ShowWithMessages("ERROR-5", "FRIENDS UNAVAILABLE", "ERROR", "Could not upgrade your account with facebook.", delegate(AlertPopupViewController popup)
			{
				popup.Hide();
				if (openPopups.Contains(alert))
				{
					openPopups.Remove(alert);
				}
			});
		}
		else
		{
			Singleton<GameParameters>.Instance.User.accountType = "facebook";
			Singleton<GameParameters>.Instance.User.UpdateUserData(true, false);
			FB.AppRequest("Come play this great game!");
		}
	}

	private void ShowSpinner(string message)
	{
		// Only one spinner exists at a time; a second call keeps the first spinner and its
		// message.
		if (spinner != null)
		{
			return;
		}
		spinner = SpinnerPopupViewController.CreateSpinner();
		spinner.Show(message);
	}

	private void HideSpinner()
	{
		// Does nothing when no spinner is showing, so every callback can call it without checking
		// first.
		if (!(spinner == null))
		{
			spinner.Hide();
			spinner = null;
		}
	}

	private void OnBuyMoreBatteries()
	{
		// Opens the store at the batteries category, with this screen as the return target.
		storeViewController.scrollToCategory = "BATTERIES";
		storeViewController.backViewController = this;
		TransitionToViewController(storeViewController, true);
	}

	public void StartDanceCallback(Result result)
	{
		HideSpinner();
		if (result.Success)
		{
			// Checks the lock again on the dance that was committed at click time, not on the one
			// selected now.
			if (IsDanceLocked(clickedDance))
			{
				return;
			}
			DanceStartResultDTO data = result.GetData<DanceStartResultDTO>();
			// Only a start the server approves deducts the battery cost locally, stores the result
			// token and loads the loading scene. A refusal offers to buy batteries instead.
			if (data.canStartDance)
			{
				User user = Singleton<GameParameters>.Instance.User;
				user.BatteryCharge -= clickedDance.BatteryCost;
				user.danceResultToken = data.danceResultToken;
				user.SelectedDance = clickedDance;
				if (PlayerPrefs.GetInt("MagnetismTutorial", -1) == -1)
				{
					PlayerPrefs.SetInt("MagnetismTutorial", 0);
				}
				Application.LoadLevelAsync("DanceSceneLoadingScene");
			}
			else
			{
				clickedDance = null;
				batteryPopupViewController.Show(OnBuyMoreBatteries, null);
			}
		}
		else
		{
			// A failed request drops the committed dance and shows the server's error message in
			// an alert.
			clickedDance = null;
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			openPopups.Add(alert);
			alert.ShowWithMessages("ERROR-30", "Info", "Error", "Server connection error: " + result.ErrorInfo.Message, delegate
			{
				alert.Hide();
				if (openPopups.Contains(alert))
				{
					openPopups.Remove(alert);
				}
			});
		}
	}

	public void btn_play_OnClick()
	{
		if (Singleton<GameParameters>.Instance.User.HasBoxSpace)
		{
			garageSpacePopupViewController.Show(ClickedMoreParts, ClickedSellParts);
			return;
		}
		if (IsDanceLocked(selectedDance))
		{
			return;
		}
		// clickedDance pins the chosen dance for the asynchronous steps that follow, because
		// selectedDance changes as the player scrolls.
		clickedDance = selectedDance;
		User user = Singleton<GameParameters>.Instance.User;
		user.SelectedDance = clickedDance;
		ShowSpinner(string.Empty);
		ScrollToIndex(danceList.IndexOf(clickedDance), true, true);
		// The dance with this exact name skips the bundle check and starts directly; every other
		// dance goes through CheckSongAsset.
		if (clickedDance.Name == "ROBOT DANCE PARTY")
		{
			AudioController.Play("StartDance");
			DanceDAL.StartDance(clickedDance.ID, Singleton<GameParameters>.Instance.User.SelectedDifficulty, StartDanceCallback);
		}
		else
		{
			CheckSongAsset();
		}
	}

	private void ClickedMoreParts(GarageSpacePopupViewController popupViewController)
	{
		// Both garage popup choices send the user to another screen, with this screen as the
		// return target.
		storeViewController.scrollToCategory = "BOXSPACE";
		storeViewController.backViewController = this;
		TransitionToViewController(storeViewController, true);
	}

	private void ClickedSellParts(GarageSpacePopupViewController popupViewController)
	{
		junkyardViewController.backViewController = this;
		TransitionToViewController(junkyardViewController, true);
	}

	public void RequestFriendsMatchCallback(Result result)
	{
		HideSpinner();
		if (result.Success)
		{
			TransitionToViewController(battleViewController, true);
			return;
		}
		string alertId = "ERROR-31";
		// A failure uses a different alert id when the server message reports an existing battle
		// with this friend, and the friend's name is passed to the alert.
		if (result.ErrorInfo.Message == "already_battling_friend")
		{
			alertId = "NOTIFICATION-2";
		}
		AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
		openPopups.Add(alert);
		alert.ShowWithMessages(alertId, "Error", "Create Challenge", "Creating challenge failed: " + result.ErrorInfo.Message, delegate
		{
			alert.Hide();
			if (openPopups.Contains(alert))
			{
				openPopups.Remove(alert);
			}
		}, selectedFriend.name);
	}

	public void btn_challenge_OnClick()
	{
		AudioController.Play("StartDance");
		ShowSpinner(string.Empty);
		int userRobotId = Singleton<GameParameters>.Instance.User.SelectedRobot;
		string userFriendId = selectedFriend.rdpId;
		string danceId = selectedDance.ID.ToString();
		// Sends the robot, friend, dance and difficulty (the enum as an int) for a friend match.
		// The spinner stays until the callback hides it.
		int difficulty = (int)Singleton<GameParameters>.Instance.User.SelectedDifficulty;
		BattleDAL.RequestFriendsMatch(userRobotId, userFriendId, danceId, difficulty, RequestFriendsMatchCallback);
	}

	private void CheckSongAsset()
	{
		// There are three outcomes. If no bundle entry matches the dance's bundle name, the
		// attempt is cleared and an alert shows. A cached bundle starts the dance at once, and
		// otherwise a download begins with a progress popup.
		AssetBundleDTO assetBundleDTO = Singleton<GameParameters>.Instance.AssetBundlesList.Find((AssetBundleDTO a) => a.Name == clickedDance.AssetBundle);
		if (assetBundleDTO == null)
		{
			clickedDance = null;
			HideSpinner();
			AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
			openPopups.Add(alert);
			alert.ShowWithMessages("ERROR-34", "DOWNLOAD FAILED", "ERROR", "Song information wasn't found.", delegate
			{
				alert.Hide();
				if (openPopups.Contains(alert))
				{
					openPopups.Remove(alert);
				}
			});
		}
		else if (Singleton<AssetBundles>.Instance.CanAssetBundleLoadedFromCache(assetBundleDTO))
		{
			AudioController.Play("StartDance");
			DanceDAL.StartDance(clickedDance.ID, Singleton<GameParameters>.Instance.User.SelectedDifficulty, StartDanceCallback);
		}
		else
		{
			if (loadingPopup == null)
			{
				loadingPopup = LoadingPopupViewController.CreatePopup();
			}
			// The callback runs when the download ends; DonwloadProgress only drives the popup and
			// watches the network connection.
			assetBundleDownloader = Singleton<AssetBundles>.Instance.DownloadAssetBundle(assetBundleDTO, AssetBundles_DownloadCallback, false);
			Singleton<FlurryController>.Instance.SongDownloadStarted(clickedDance);
			StartCoroutine(DonwloadProgress());
		}
	}

	private IEnumerator DonwloadProgress()
	{
		// The spinner gives way to the progress popup.
		HideSpinner();
		if (loadingPopup != null)
		{
			loadingPopup.Show("ONE TIME DANCE DOWNLOAD", "PROGRESS... {0}%", "DOWNLOADING", LoadingCancelCallBack);
		}
		float loadProgress = -1f;
		while (assetBundleDownloader.Progress < 1f)
		{
			// The popup is updated only when progress moves by more than 0.001, so a step from
			// 0.4205 to 0.4208 is not passed on.
			if (loadingPopup != null && Mathf.Abs(loadProgress - assetBundleDownloader.Progress) > 0.001f)
			{
				loadProgress = assetBundleDownloader.Progress;
				loadingPopup.Progress = assetBundleDownloader.Progress;
			}
			// If the connection is lost mid-download, clickedDance is cleared and an alert shows;
			// its close handler reports the download end, cancels the download and hides the
			// popup. The loop stops at once.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				DanceInfoDTO downloadedDance = clickedDance;
				clickedDance = null;
				AlertPopupViewController alertPopup = AlertPopupViewController.CreatePopup();
				openPopups.Add(alertPopup);
				alertPopup.ShowWithMessages("ERROR-34", "NO CONNECTION", "ERROR", "Network connection was lost.", delegate
				{
					Singleton<FlurryController>.Instance.SongDownloadEnd(downloadedDance, "ERROR-34");
					alertPopup.Hide();
					if (openPopups.Contains(alertPopup))
					{
						openPopups.Remove(alertPopup);
					}
					CancelLoading();
				});
				yield break;
			}
			yield return null;
		}
	}

	private void LoadingCancelCallBack()
	{
		// Cancelling from the popup reports the end with the current clickedDance before tearing
		// down.
		Singleton<FlurryController>.Instance.SongDownloadEnd(clickedDance, "cancelled");
		CancelLoading();
	}

	private void CancelLoading()
	{
		// Cancels any download, then hides and drops the progress popup and any spinner. Each step
		// is skipped when that part is already gone.
		if (assetBundleDownloader != null)
		{
			assetBundleDownloader.Cancel();
		}
		if (loadingPopup != null)
		{
			loadingPopup.Hide();
			loadingPopup = null;
		}
		HideSpinner();
	}

	private void AssetBundles_DownloadCallback(AssetBundleDTO assetBundle, string error)
	{
		// An empty error means success: the progress popup closes and the dance start request
		// follows, using clickedDance. Any error clears clickedDance, closes the popup and shows a
		// download alert.
		if (string.IsNullOrEmpty(error))
		{
			if (loadingPopup != null)
			{
				loadingPopup.Hide();
				loadingPopup = null;
			}
			Singleton<FlurryController>.Instance.SongDownloadEnd(clickedDance, "finished");
			ShowSpinner(string.Empty);
			AudioController.Play("StartDance");
			DanceDAL.StartDance(clickedDance.ID, Singleton<GameParameters>.Instance.User.SelectedDifficulty, StartDanceCallback);
			return;
		}
		clickedDance = null;
		if (loadingPopup != null)
		{
			loadingPopup.Hide();
			loadingPopup = null;
		}
		AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
		openPopups.Add(alert);
		alert.ShowWithMessages("ERROR-33", "DOWNLOAD FAILED", "ERROR", "A download error occurred check your internet connection and try again.", delegate
		{
			alert.Hide();
			if (openPopups.Contains(alert))
			{
				openPopups.Remove(alert);
			}
		});
		HideSpinner();
	}
}
