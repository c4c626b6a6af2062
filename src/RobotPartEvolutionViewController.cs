using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class RobotPartEvolutionViewController : FENRIREX.ViewController 
{
	public EndResultViewController endResultViewController;
	
	// Robot part evolution prefabs.
	public GameObject legsEvolvedParticleSystem;
	public GameObject torsoEvolvedParticleSystem;
	public GameObject armEvolvedParticleSystem;
	public GameObject headEvolvedParticleSystem;
	
	// Robot part breakdown prefabs.
	public GameObject legsBustedParticleSystem;
	public GameObject torsoBustedParticleSystem;
	public GameObject armBustedParticleSystem;
	public GameObject headBustedParticleSystem;

	// Default color of the vector lines.
	public Color lineColor = Color.white;

	// Robot part status objects.
	private UIWidget headStatusWidget;
	private UIWidget legsStatusWidget;
	private UIWidget torsoStatusWidget;
	private UIWidget armLeftStatusWidget;
	private UIWidget armRightStatusWidget;

	// Continue button
	private UIPanel continueButton;

	// Robot part status panels.
	private RobotPartStatus headStatusViewController;
	private RobotPartStatus legsStatusViewController;
	private RobotPartStatus torsoStatusViewController;
	private RobotPartStatus armLeftStatusViewController;
	private RobotPartStatus armRightStatusViewController;

	// Dance result values.
	private DanceResultReturnDTO danceResultReturn;

	// Robot Values.
	private RobotController robotController;

	// User level Progress Bar.
	private UIProgressBar userLevelProgressBar;

	// User levle label
	private UILabel userCurrentLevelLabel; 
	private UILabel userNextLevelLabel;
	private UILabel userXPLabel;

	// Vector lines to draw links to parts.
	private VectorLine[] vectorLines = new VectorLine[5];

	// Robot part sprite which create point.
	private UISprite legsPoint;
	private UISprite torsoPoint;
	private UISprite armLeftPoint;
	private UISprite armRightPoint;
	private UISprite headPoint;

	// Alert panel object.
	private AlertPopupViewController alertPanel;

	private string backGroundSong;

	public DanceReplayRecorder danceReplayRecorder;
	public RepairPopupViewController repairPopup;

	/// <summary>
	/// Maps a world point to the NGUI camera's local space. Viewport 0..1 becomes -1..1 (0.75 -&gt;
	/// 0.5), which is then read as a point in the UI camera's frame.
	/// </summary>
	private Vector3 ComputeScreenPosition(Vector3 worldPosition, Camera worldCamera, Camera nguiCamera)
	{
		Vector3 viewportPos = worldCamera.WorldToViewportPoint(worldPosition);
		
		// 2. convert Viewport pos t DNC with -1,-1 and 1,1 values
		Vector3 DNC = viewportPos * 2 - Vector3.one; // 0...1 - -1...1
		
		// 3. convert to NGUI UI world space relative and set final position
		Vector3 uiCameraLocalPos = nguiCamera.transform.InverseTransformPoint(DNC);
		// Depth is dropped so the point lies on the UI plane whatever its distance from the world
		// camera.
		uiCameraLocalPos.z = 0;
		
		return uiCameraLocalPos;
	}

	
	/// <summary>
	/// This method is called before the first update.
	/// </summary>
	void Start()
	{
		// Relies on ShowPanel having set danceResultReturn before the object was first activated,
		// because Start reads it throughout.
		GameInfoDTO gameInfo = GameParameters.Instance.GameInfo;

		// Get the robot status panels.
		headStatusWidget = FindChildWithName<UIWidget>("head_status");
		legsStatusWidget = FindChildWithName<UIWidget>("legs_arm_status");
		torsoStatusWidget = FindChildWithName<UIWidget>("torso_status");
		armLeftStatusWidget = FindChildWithName<UIWidget>("left_arm_status");
		armRightStatusWidget = FindChildWithName<UIWidget>("right_arm_status");
		
		// Get the robot point sprites;
		legsPoint = FindChildWithName<UISprite>("img_point_legs");
		torsoPoint = FindChildWithName<UISprite>("img_point_torso");
		armLeftPoint = FindChildWithName<UISprite>("img_point_left_arm");
		armRightPoint = FindChildWithName<UISprite>("img_point_right_arm");
		headPoint = FindChildWithName<UISprite>("img_point_head");

		// Get continue button.
		continueButton = FindChildWithName<UIPanel> ("button_continue");
		continueButton.gameObject.SetActive (false);
		
		// Add the status controllers from the game objects.
		headStatusViewController = headStatusWidget.gameObject.AddComponent<RobotPartStatus>();
		legsStatusViewController = legsStatusWidget.gameObject.AddComponent<RobotPartStatus>();
		torsoStatusViewController = torsoStatusWidget.gameObject.AddComponent<RobotPartStatus>();
		armLeftStatusViewController = armLeftStatusWidget.gameObject.AddComponent<RobotPartStatus>();
		armRightStatusViewController = armRightStatusWidget.gameObject.AddComponent<RobotPartStatus>();
		
		// Get the user's robot configuration.
		User user = GameParameters.Instance.User;
		int robotIndex = user.SelectedRobot;
		UserRobotConfiguration robotConfig = user.RobotConfigurations[robotIndex];
		
		// Set up the UI components to mimic the state before the battle.
		legsStatusViewController.robotPart = robotConfig.Legs;
		// RobotParts is read by index: 0 legs, 1 torso, 2 left arm, 3 right arm, 4 head. The
		// result must arrive in this order.
		legsStatusViewController.robotPartResult = danceResultReturn.RobotParts [0];
		torsoStatusViewController.robotPart = robotConfig.Torso;
		torsoStatusViewController.robotPartResult = danceResultReturn.RobotParts [1];
		armLeftStatusViewController.robotPart = robotConfig.ArmLeft;
		armLeftStatusViewController.robotPartResult = danceResultReturn.RobotParts [2];
		armRightStatusViewController.robotPart = robotConfig.ArmRight;
		armRightStatusViewController.robotPartResult = danceResultReturn.RobotParts [3];
		headStatusViewController.robotPart = robotConfig.Head;
		headStatusViewController.robotPartResult = danceResultReturn.RobotParts [4];
		
		// Retrieve & update the robot controller.
		robotController = FindObjectOfType<RobotController>();
		robotController.StartAnimation("idle_nomusic_breathe", 0.0f);
		
		// Get the level progress related game objects.
		userLevelProgressBar = FindChildWithName<UIProgressBar> ("prg_level_progress");
		userCurrentLevelLabel = FindChildWithName<UILabel> ("lbl_current_level");
		userNextLevelLabel	  = FindChildWithName<UILabel> ("lbl_next_level");
		userXPLabel = FindChildWithName<UILabel> ("lbl_player_xp");

		// Get the user rank informatoins.
		UserRankInfoDTO currentUserRank = gameInfo.GetRankForLevel (danceResultReturn.OldUserLevel);
		UserRankInfoDTO nextUserRank = gameInfo.GetRankForLevel (danceResultReturn.OldUserLevel + 1);

		// Get ture values.
		int levelStartXP = currentUserRank.RequiredXP;
		int nextUserXP = nextUserRank.RequiredXP;

		// Configure the level progress objects.
		userCurrentLevelLabel.text = currentUserRank.Rank.ToString ();
		userNextLevelLabel.text = nextUserRank.Rank.ToString ();
		userXPLabel.text = danceResultReturn.OldUserXP.ToString () + "/" 
				 + nextUserXP.ToString ();
		// Fraction of the current level already earned. For example, rank at 100 XP, next at 300,
		// old XP 150 gives 50/200 = 0.25.
		userLevelProgressBar.value = (float)(danceResultReturn.OldUserXP - levelStartXP) 
								   / (float)(nextUserXP - levelStartXP);

		// Animate the robot part evolution.
		StartCoroutine (AnimateRobotPartEvolution ());
		
		repairPopup.OnRepairSuccessfull += HandleOnRepairSuccessfull;

	}

	void HandleOnRepairSuccessfull (RobotPartData repairedPart)
	{	
		// The lower-cased type must match one of these keys. Any other type updates no panel, but
		// the robot below is still rebuilt.
		switch (repairedPart.robotPartInfoDTO.Type.ToLower())
		{		
			case "head":
				headStatusViewController.UpdatePanel (repairedPart.robotPart);  
				break;
			case "torso":
				torsoStatusViewController.UpdatePanel (repairedPart.robotPart);  
				break;
			case "arm_left":
				armLeftStatusViewController.UpdatePanel (repairedPart.robotPart);  
				break;
			case "arm_right":
				armRightStatusViewController.UpdatePanel (repairedPart.robotPart);   
				break;
			case "legs":
				legsStatusViewController.UpdatePanel (repairedPart.robotPart);  
				break;
		}
		
		GameObject robotGameObject = GameObject.Find("PlayerRobot");
		// Destroy takes effect at the end of the frame. Once the old robot is gone,
		// robotController tests as null and LateUpdate looks up whatever RobotController exists
		// until the callback replaces it.
		GameObject.Destroy (robotGameObject);

		RobotConstructorUtil.Configuration robotConfig = GameParameters.Instance.User.GetRobotConfiguration();
		RobotController.CreateRobot ("PlayerRobot", robotConfig, true, (robot) =>
			                             {
				robotController = robot;
			});
	}

	/// <summary>
	/// Update the game logic.
	/// </summary>
	void LateUpdate()
	{
		// Lines are rebuilt every frame, so last frame's lines are destroyed first. Otherwise one
		// set per frame would pile up.
		for(int i = 0; i < vectorLines.Length; i++) {
			if(vectorLines[i] != null) {
				VectorLine.Destroy (ref vectorLines [i]);
				vectorLines [i] = null;
			}
		}

		if (robotController != null) {
			// Hack solution to solve weird hud position issues.
			UICamera nguiCamera = FindObjectOfType<UICamera> ();
			Camera worldCamera = Camera.main;
			
			// Update vector line initial settings.
			VectorLine.SetCamera (nguiCamera.camera);
			VectorLine.SetLineParameters (Color.white, null, 3.0f, 0.0f, 0, LineType.Discrete, Joins.Weld);
			// Lines go on the NGUI layer so the UI camera set above renders them.
			VectorLine.vectorLayer3D = LayerMask.NameToLayer ("NGUI");

			// These four lists are parallel by index. The same slot must hold the same part in
			// every list.
			List<RobotPartStatus> statusObjects = new List<RobotPartStatus> {
				legsStatusViewController,
				torsoStatusViewController,
				armLeftStatusViewController,
				armRightStatusViewController,
				headStatusViewController
			};
			
			List<string> keys = new List<string> {
				"legs",
				"torso",
				"arm_left",
				"arm_right",
				"head",
			};
			
			List<UISprite> pointSprites = new List<UISprite> {
				legsPoint,
				torsoPoint,
				armLeftPoint,
				armRightPoint,
				headPoint
			};
			
			List<UIWidget> uiObjects = new List<UIWidget> {
				legsStatusWidget,
				torsoStatusWidget,
				armLeftStatusWidget,
				armRightStatusWidget,
				headStatusWidget
			};
			
			// Draw the lines and move the points.
			for (int i = 0; i < 5; i++) 
			{			
				Color color = lineColor;
				// Busted takes precedence over evolved when a part is both.
				if(statusObjects[i].IsBusted) {
					color = new Color(205.0f / 255.0f, 0.0f / 255.0f, 33.0f / 255.0f, 1.0f);
				} else if (statusObjects[i].IsEvolved) {
					color = new Color(117.0f / 255.0f, 62.0f / 255.0f, 211.0f / 255.0f, 1.0f);
				}
				
				string robotPart = keys [i];
				UISprite robotPartPoint = pointSprites [i];
				
				// Get the game object from the robot controller specified by the key.
				List<GameObject> points = robotController.robot.GetParticlePoint (robotPart);
				
				// Calculate the direction vector from start to end.
				Vector3 start = Vector3.zero;
				// GetParticlePoint must return at least one point. With none, 0/0 makes start NaN.
				foreach (GameObject point in points) {
					start += point.transform.position;
				}
				
				start /= (float)points.Count;
				
				// Move leg points down.
				if(robotPart == "legs") {
					// Small world-space nudges: legs 0.2 down, left arm 0.1 left, right arm 0.1
					// right.
					start.y -= 0.2f;
				}
				if(robotPart == "arm_left") {
					start.x -= 0.1f;
				}
				if(robotPart == "arm_right") {
					start.x += 0.1f;
				}
				
				// Compute screen position of robot part.
				Vector3 actualScreenPos = ComputeScreenPosition(start, worldCamera, nguiCamera.camera);
				robotPartPoint.transform.localPosition = actualScreenPos;
				robotPartPoint.color = color;
				
				// Start & end values are in local space;
				Vector3 startLocal = robotPartPoint.transform.localPosition;
				// Shifts half the sprite size right and down. For example, a 20x20 sprite moves by
				// (10, -10).
				startLocal += new Vector3(robotPartPoint.width / 2.0f, -robotPartPoint.height / 2.0f, 0.0f);
				
				// Calculate end position.
				Vector3 endLocal = robotPartPoint.transform.parent.InverseTransformPoint(uiObjects[i].transform.position);
				endLocal += new Vector3(uiObjects[i].width / 2.0f, -uiObjects[i].height / 2.0f, 0.0f);
				
				// Draw the vector line.
				VectorLine relationshipLine = VectorLine.MakeLine("line", new Vector3[] { startLocal, endLocal }, color);
				
				relationshipLine.lineWidth = 2000;
				// The line object gets the same parent with an identity local transform, so the
				// local coordinates above are used as they are.
				relationshipLine.vectorObject.transform.parent = robotPartPoint.transform.parent;
				relationshipLine.vectorObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				relationshipLine.vectorObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				relationshipLine.Draw3D();

				// Kept so the next LateUpdate can destroy it.
				vectorLines[i] = relationshipLine;
			}
		} else {
			// With no robot there are no lines this frame. The idle animation is restarted once a
			// robot appears.
			robotController = FindObjectOfType<RobotController>();
			if(robotController != null) {
				robotController.StartAnimation("idle_nomusic_breathe", 0.0f);
			}
		}
	}

	/// <summary>
	/// Yield event - update the displayed user informations.
	/// </summary>
	/// <returns>yield result.</returns>
	IEnumerator AnimateRobotPartEvolution()
	{
		GameInfoDTO gameInfo = GameParameters.Instance.GameInfo;

		yield return new WaitForSeconds (1.0f);
	
		float remainingXP = danceResultReturn.NewUserXP - danceResultReturn.OldUserXP;
		float shownXP   = danceResultReturn.OldUserXP;
		int userLevel = danceResultReturn.OldUserLevel;

		// Story for user's new level xp.
		for (; userLevel <= danceResultReturn.NewUserLevel; userLevel++) {
			// Get the user rank.
			UserRankInfoDTO currentUserRank = gameInfo.GetRankForLevel (userLevel);
			UserRankInfoDTO nextUserRank = gameInfo.GetRankForLevel (userLevel + 1);
			
			// Get ture values.
			int levelStartXP = currentUserRank.RequiredXP;
			int nextUserXP = nextUserRank.RequiredXP;
			
			// Used as a rate: delta = deltaTime * span, so each level's bar fills in about one
			// second whatever its XP span. For example, a span of 200 at 60 fps gives about 3.3 XP
			// per frame.
			float xpDifference = nextUserXP - levelStartXP;
			
			// Check level up.
			if(userLevel != danceResultReturn.OldUserLevel) {
				// Rest the experiecne information.
				AudioController.Play("PlayerLvlUp");
				userLevelProgressBar.value = 0.0f;
				userCurrentLevelLabel.text = currentUserRank.Rank.ToString ();
				userNextLevelLabel.text = nextUserRank.Rank.ToString ();
				userXPLabel.text = ((int)shownXP).ToString () + "/" + nextUserXP.ToString ();
				
				// Wait for the next level animation.
				yield return new WaitForSeconds (0.25f);
			}
			
			// Start animate XP amount.
			while((shownXP < danceResultReturn.NewUserXP) && (shownXP < nextUserXP)) 
			{
				// Story animatition delta value.
				float deltaValue = Time.deltaTime * xpDifference;
				
				// Update XP value.
				remainingXP = Mathf.Max(remainingXP - deltaValue, 0.0f);
				shownXP = Mathf.Min(Mathf.Min(shownXP + deltaValue, danceResultReturn.NewUserXP), nextUserXP);
				
				// Update xp informations.
				userXPLabel.text = ((int)shownXP).ToString () + "/" + nextUserXP.ToString ();
				// shownXP is a float, so this divides as floats even though the thresholds are
				// ints.
				userLevelProgressBar.value = ((shownXP) - (levelStartXP)) / (nextUserXP - levelStartXP);
				
				yield return null;
			}
		}
		
		// Wait for the next level animation.
		yield return new WaitForSeconds (1.0f);

		// Animate robot parts.
		List<RobotPartStatus> statusObjects = new List<RobotPartStatus> {
			headStatusViewController,
			torsoStatusViewController, 
			armRightStatusViewController,
			armLeftStatusViewController,
			legsStatusViewController
		};
		
		// Animate the new value.
		foreach (RobotPartStatus status in statusObjects) {		
			status.AnimateNewValues ();
		}
		
		// Wait for some seconds.
		yield return new WaitForSeconds(0.1f);
		
		// Animate value chages.
		bool xpAnimationsFinished = false;
		
		// Polls once per frame until all five panels report finishedXPAnimation.
		while (!xpAnimationsFinished) {
			xpAnimationsFinished = true;
			
			foreach(RobotPartStatus status in statusObjects)
			{
				if(!status.finishedXPAnimation) {
					xpAnimationsFinished = false;
				}
			}
			
			yield return null;
		}
		
		// Check if any part is evolved.
		RobotPartStatus changedPart = null;
		
		// The last matching part in statusObjects wins. Legs beat the arms, which beat torso and
		// head, and the winner picks the equip animation.
		foreach (RobotPartStatus status in statusObjects) {
			if(status.robotPartResult.OldRobotPartID != status.robotPartResult.NewRobotPartID) {
				changedPart = status;
			}
			
			if(status.robotPartResult.OldDurability != 0 && status.robotPartResult.NewDurability == 0) {
				changedPart = status;
			}
		}

		// Holds all particle values.
		bool evolvedAnything = false;
		bool bustedAnything = false;

		// Only update the robot if we need to.
		if (((changedPart != null) && (changedPart.oldRobotPartInfo != null))) {
			// Get the old robot game object.
			GameObject robotGameObject = GameObject.Find ("PlayerRobot");
			RobotConstructorUtil.Configuration robotConfig = GameParameters.Instance.User.GetRobotConfiguration();

			// The old robot is destroyed inside the callback, so it stays on screen until the
			// replacement exists.
			yield return RobotController.CreateRobot("PlayerRobot", robotConfig, true, (robot) => 
			                          {
				GameObject.Destroy(robotGameObject);
				robotController = robot;
				robotController.transform.position = Vector3.zero;
			});
			
			// Keeps the replay recorder pointing at the new robot rather than the destroyed one.
			if (danceReplayRecorder != null) {
				danceReplayRecorder.robotController = robotController;
			}

			// Wait for one frame
			yield return null;

			// Animation result animations
			string animation = Robot.GetEquipAnimation (changedPart.oldRobotPartInfo.Type);
			robotController.StartAnimation (animation, 0.0f);
			
			// Handle particle prefab 
			GameObject newRobotGameObject = GameObject.Find("PlayerRobot");
			RobotController robot = newRobotGameObject.GetComponent<RobotController>();
			
			foreach(var status in statusObjects) {
				// Reads oldRobotPartInfo for every part, not only changedPart, so all five must be
				// set here.
				string partKey = status.oldRobotPartInfo.Type;
				
				// Compute the particle positions
				List<GameObject> particlePositions = robot.robot.GetParticlePoint(partKey);	
				
				// Evolved the robot particle.
				if(status.robotPartResult.OldRobotPartID != status.robotPartResult.NewRobotPartID) {
					// Instantiate prefab particle.
					GameObject particlePrefab = GetEvolvedParticlePrefabByType(partKey);
					SpawnParticles(particlePositions, particlePrefab);

					evolvedAnything = true;
				}
				
				// Handle broken Part.
				if(status.robotPartResult.OldDurability != 0 && status.robotPartResult.NewDurability == 0) {
					// Instantiate prefab.
					GameObject particlePrefab = GetBustedParticlePrefabByType(partKey);
					SpawnParticles(particlePositions, particlePrefab);

					bustedAnything = true;
				}
			}
		}

		// Check if user see the tutorial.
		if (evolvedAnything && PlayerPrefs.GetInt ("EvlovedFirstPart", 0) == 0) {
			// Save the save state of evlove firrt part achievement.
			HandleEvolvedRobotPartAchievement (statusObjects);

			PlayerPrefs.SetInt("EvlovedFirstPart", 1);
			
			// Hold umty for few seconds to show and hide tutorial alert popup.
			yield return new WaitForSeconds(3.0f);

			// Show the part upgraded tutorial popup.
			AlertPopupViewController evolvedAlert = AlertPopupViewController.CreatePopup ();
			evolvedAlert.ShowWithMessages ("MESSE-16", "PART UPGRADED", "TUTORIAL", "Your left arm has earned enough XP to transform into a MK2 part. In addition to looking cool, MK2 parts multiply your score during dances. Play more songs to fully upgrade your entire robot!", AlertPopupViewController_CallBack);
			// The continue button is revealed by AlertPopupViewController_CallBack instead.
			yield break;
		}

		if (bustedAnything && PlayerPrefs.GetInt ("BrokenPartTutorial", 0) == 0) {
			// Save the save state of evlove firrt part achievement.
			HandleEvolvedRobotPartAchievement (statusObjects);
			
			PlayerPrefs.SetInt("BrokenPartTutorial", 1);

			// Hold umty for few seconds to show and hide tutorial alert popup.
			yield return new WaitForSeconds(3.0f);

			// Show the part broken tutorial popup.
			AlertPopupViewController bustedAlert = AlertPopupViewController.CreatePopup ();
			bustedAlert.ShowWithMessages ("MESSE-17", "PART BROKEN", "TUTORIAL", "One of your robot parts has broken down and needs repairing! Broken parts do not gain XP, and do not contribute to your score!", AlertPopupViewController_CallBack);
			yield break;
		}

		// Animate Continue button.
		continueButton.gameObject.SetActive (true);
	}

	/// <summary>
	/// Reached when a tutorial popup closes. It reveals the continue button that the coroutine
	/// skipped.
	/// </summary>
	void AlertPopupViewController_CallBack (AlertPopupViewController alert)
	{
		alert.Hide ();

		// Animate Continue button.
		continueButton.gameObject.SetActive (true);
	}

	/// <summary>
	/// Awards the achievement at most once per call, if any part's ID changed.
	/// </summary>
	void HandleEvolvedRobotPartAchievement (List<RobotPartStatus> statusObjects)
	{
		bool isEvolved = false;
		
		foreach(var status in statusObjects) {
			if(status.robotPartResult.OldRobotPartID != status.robotPartResult.NewRobotPartID) {
				isEvolved = true;
			}
		}

		if (isEvolved) {
			AchievementsUtil.AwardAchievement ("CgkI7qbqyJ8eEAIQCA");
		}
	}

	/// <summary>
	/// Param - Activates panel.
	/// </summary>
	/// <param name="danceResultReturn">Dance result return.</param>
	public void ShowPanel(DanceResultReturnDTO danceResultReturn, string backGroundSong)
	{
		this.backGroundSong = backGroundSong;
		this.danceResultReturn = danceResultReturn;
		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// Raises the continue button click event.
	/// </summary>
	// ReSharper disable once InconsistentNaming
	void btn_continue_OnClick()
	{
		AudioController.Play ("Btn_Forward");
		gameObject.SetActive (false);

		// First-time tutorial users go to the SplashScreen scene. Without an
		// endResultViewController, the panel only hides.
		if (GameParameters.Instance.User.IsFirstTimeTutorial) {
			Application.LoadLevel("SplashScreen");
		}else if (endResultViewController != null) {
			endResultViewController.ShowPanel(backGroundSong);
		}
	}
				
	// ReSharper disable once InconsistentNaming
	void btn_head_repair_OnClick ()
	{		 
		// Get the user's robot configuration.
		User user = GameParameters.Instance.User;
		int robotIndex = user.SelectedRobot;
		UserRobotConfiguration robotConfig = user.RobotConfigurations[robotIndex];
		
		RobotPartData partData = new RobotPartData ();
		partData.robotPart = robotConfig.Head;
		partData.robotPartInfoDTO = GameParameters.Instance.GameInfo.GetRobotPartInfoDTOById(partData.robotPart.RobotPartInfoID);

		repairPopup.Show (partData);
	}
	
	// ReSharper disable once InconsistentNaming
	void btn_right_arm_repair_OnClick ()
	{
		// Get the user's robot configuration.
		User user = GameParameters.Instance.User;
		int robotIndex = user.SelectedRobot;
		UserRobotConfiguration robotConfig = user.RobotConfigurations[robotIndex];
		
		RobotPartData partData = new RobotPartData ();
		partData.robotPart = robotConfig.ArmRight;
		partData.robotPartInfoDTO = GameParameters.Instance.GameInfo.GetRobotPartInfoDTOById(partData.robotPart.RobotPartInfoID);
		
		repairPopup.Show (partData);
	}
	
	// ReSharper disable once InconsistentNaming
	void btn_legs_repair_OnClick ()
	{
		// Get the user's robot configuration.
		User user = GameParameters.Instance.User;
		int robotIndex = user.SelectedRobot;
		UserRobotConfiguration robotConfig = user.RobotConfigurations[robotIndex];
		
		RobotPartData partData = new RobotPartData ();
		partData.robotPart = robotConfig.Legs;
		partData.robotPartInfoDTO = GameParameters.Instance.GameInfo.GetRobotPartInfoDTOById(partData.robotPart.RobotPartInfoID);
		
		repairPopup.Show (partData);
	}
	
	// ReSharper disable once InconsistentNaming
	void btn_torso_repair_OnClick ()
	{
		// Get the user's robot configuration.
		User user = GameParameters.Instance.User;
		int robotIndex = user.SelectedRobot;
		UserRobotConfiguration robotConfig = user.RobotConfigurations[robotIndex];
		
		RobotPartData partData = new RobotPartData ();
		partData.robotPart = robotConfig.Torso;
		partData.robotPartInfoDTO = GameParameters.Instance.GameInfo.GetRobotPartInfoDTOById(partData.robotPart.RobotPartInfoID);
		
		repairPopup.Show (partData);
	}
	
	// ReSharper disable once InconsistentNaming
	void btn_left_arm_repair_OnClick ()
	{
		// Get the user's robot configuration.
		User user = GameParameters.Instance.User;
		int robotIndex = user.SelectedRobot;
		UserRobotConfiguration robotConfig = user.RobotConfigurations[robotIndex];
		
		RobotPartData partData = new RobotPartData ();
		partData.robotPart = robotConfig.ArmLeft;
		partData.robotPartInfoDTO = GameParameters.Instance.GameInfo.GetRobotPartInfoDTOById(partData.robotPart.RobotPartInfoID);
		
		repairPopup.Show (partData);
	}
	
	/// <summary>
	/// Both arms share one prefab. Types outside these five keys return null, so callers must pass
	/// one of them.
	/// </summary>
	private GameObject GetEvolvedParticlePrefabByType (string type)
	{
		switch (type) {		
		case "legs":
			return legsEvolvedParticleSystem;
		case "torso":
			return torsoEvolvedParticleSystem;
		case "arm_left":
			return armEvolvedParticleSystem;
		case "arm_right":
			return armEvolvedParticleSystem;
		case "head":
			return headEvolvedParticleSystem;
		}
		return null;
	}
	
	private GameObject GetBustedParticlePrefabByType (string type)
	{
		switch (type) {			
		case "legs":
			return legsBustedParticleSystem;
		case "torso":
			return torsoBustedParticleSystem;
		case "arm_left":
			return armBustedParticleSystem;
		case "arm_right":
			return armBustedParticleSystem;
		case "head":
			return headBustedParticleSystem;
		}
		return null;
	}
	
	/// <summary>
	/// Spawns one clone per point. Assigning a parent keeps the world position, so the prefab's
	/// local position and rotation are captured first and reapplied as offsets from the point.
	/// </summary>
	private void SpawnParticles(List<GameObject> spawnParents, GameObject prefab)
	{
		foreach(var particlePoint in spawnParents) {
			GameObject clone = Instantiate (prefab) as GameObject;
			Vector3 localPosition = clone.transform.localPosition;
			Quaternion localRotation = clone.transform.localRotation;
			
			clone.transform.parent = particlePoint.transform;
			clone.transform.localPosition = localPosition;
			clone.transform.localRotation = localRotation;
		}
	}
}
