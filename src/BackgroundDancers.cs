/*
 * Spawns two background robots that dance during an interlude when the combo bar is full. Start
 * subscribes to four notifications and then runs CreateRobots, which builds two five-slot part
 * configurations from random models mixed with parts from the player's selected robot, loads both
 * and hands them back hidden. Combo-bar notifications store the latest progress and animation
 * notifications store the latest animation name, which is played on whichever robots are active.
 * Interlude start and finish show or hide the robots and switch confetti emission. The robot
 * fields stay null until loading finishes, so the handlers that touch the robots check them for
 * null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackgroundDancers : MonoBehaviour
{
	/// <summary>
	/// Instantiated on the first interlude that shows the dancers and kept afterwards; later
	/// interludes only switch its child particle systems on and off.
	/// </summary>
	public GameObject InterludeConfettiPrefab;
	
	RobotController robot0;
	RobotController robot1;
	/// <summary>
	/// Last value from a combo-bar notification; 1.0 or more counts as full.
	/// </summary>
	float comboProgress;
	/// <summary>
	/// Replayed when an interlude starts, so robots that have just been shown join the current
	/// move.
	/// </summary>
	string lastAnimation;
	GameObject interludeConfetti;
	
	/// <summary>
	/// During the first-time tutorial only parts whose names contain one of the three listed bot
	/// names are eligible, and excludedParts is ignored. Otherwise any part may be drawn, and draws
	/// repeat until the identifier is not in excludedParts.
	/// </summary>
	string GetRandomModel(GameInfoDTO gameInfo, string type, List<string> excludedParts)
	{
		List<RobotPartInfoDTO> robotPartInfos = new List<RobotPartInfoDTO>();

        if (Singleton<GameParameters>.Instance.User.IsFirstTimeTutorial)
        {
            foreach(var robotpart in gameInfo.RobotParts)
            {
                if (robotpart.Name.Contains("Construction Bot") || robotpart.Name.Contains("Maid Bot") || robotpart.Name.Contains("Ledger Bot"))
                {
                    robotPartInfos.Add(robotpart);
                }
            }
        }
        else
        {
		    robotPartInfos.AddRange(gameInfo.RobotParts);
        }
		if(Application.platform != RuntimePlatform.Android)
		{
			// Remove android exclusive robot parts if not on android
			robotPartInfos.RemoveAll(x => x.Name.Contains("Android"));
		}
		
		string identifier = string.Empty;
		do
		{
			do
			{
				// Filtered again on every attempt; the inner loop redraws whenever the chosen part
				// has an empty identifier, so the result is never empty.
				List<RobotPartInfoDTO> infos = robotPartInfos.FindAll(rpi => rpi.Type == type);
				int rnd = UnityEngine.Random.Range(0, infos.Count);
				RobotPartInfoDTO partInfo = infos[rnd];
				
				identifier = partInfo.AssetIdentifier;
			}
            while (string.IsNullOrEmpty(identifier));
		}
        while (!Singleton<GameParameters>.Instance.User.IsFirstTimeTutorial && excludedParts.Contains(identifier));
	
		return identifier;
	}
	
	/// <summary>
	/// Looks up the selected robot's configuration, then the part in the given slot, then that
	/// part's info. Returns an empty string as soon as any step is null.
	/// </summary>
	string GetPlayerModelAssetIdentifier(int configurationSlot)
	{
		UserRobotConfiguration config = Singleton<GameParameters>.Instance.User.RobotConfigurations[Singleton<GameParameters>.Instance.User.SelectedRobot];
		if(config == null)
		{
			return string.Empty;
		}
		
		if(config[configurationSlot] == null)
		{
			return string.Empty;
		}
		
		int partID = config[configurationSlot].RobotPartInfoID;
		RobotPartInfoDTO partInfo = Singleton<GameParameters>.Instance.GameInfo.GetRobotPartInfoDTOById(partID);
		
		if(partInfo == null)
		{
			return string.Empty;
		}
		
		return partInfo.AssetIdentifier;
	}
	
	/// <summary>
	/// Slots are first filled with random parts that avoid the player's parts, and robot two also
	/// avoids robot one's picks. Then one random slot of each robot is overwritten with a random
	/// part of the player's, and a second, different slot of robot two copies a random slot of
	/// robot one. Example: goal 2 and source 4 put the player's slot-4 part into slot 2.
	/// </summary>
	IEnumerator CreateRobots(GameInfoDTO gameInfo, System.Action<RobotController, RobotController> callBack)
	{
		List<string> usedAssetIdentifiers = new List<string>();
		
		// Empty strings from unset slots go in too; they never block a draw, because
		// GetRandomModel never returns an empty identifier.
		for(int i = 0; i < 5; ++i)
		{
			string assetIdentifier = GetPlayerModelAssetIdentifier(i);
			usedAssetIdentifiers.Add(assetIdentifier);
		}
		
		RobotConstructorUtil.Configuration configuration1 = new RobotConstructorUtil.Configuration();
		for(int i = 0; i < 5; ++i)
		{
			configuration1.Models[i] = GetRandomModel(gameInfo, Robot.PartTypeNames[i], usedAssetIdentifiers);
			
			// Recording robot one's picks keeps robot two from drawing the same parts.
			if(!usedAssetIdentifiers.Contains(configuration1.Models[i]))
			{
				usedAssetIdentifiers.Add(configuration1.Models[i]);
			}
		}
		
		RobotConstructorUtil.Configuration configuration2 = new RobotConstructorUtil.Configuration();
		for(int i = 0; i < 5; ++i)
		{
			configuration2.Models[i] = GetRandomModel(gameInfo, Robot.PartTypeNames[i], usedAssetIdentifiers);
		}
		
		int randomSlot1goal = Random.Range(0, 5);
		int randomSlot1source = Random.Range(0, 5);
		
		configuration1.Models[randomSlot1goal] = GetPlayerModelAssetIdentifier(randomSlot1source);
		
		int randomSlot2goal = Random.Range(0, 5);
		int randomSlot2source = Random.Range(0, 5);
		
		configuration2.Models[randomSlot2goal] = GetPlayerModelAssetIdentifier(randomSlot2source);
		
		int randomSlot2goal2 = Random.Range(0, 5);
		int randomSlot2source2 = Random.Range(0, 5);
		
		// Rerolled until it differs, so this copy cannot overwrite the player part just placed in
		// robot two.
		while(randomSlot2goal2 == randomSlot2goal)
		{
			randomSlot2goal2 = Random.Range(0, 5);
		}
		
		configuration2.Models[randomSlot2goal2] = configuration1.Models[randomSlot2source2];
		
		RobotController robot1 = null;
		// The robots load one after the other, and each delegate stores its loaded controller in
		// the local that is later passed to callBack.
		yield return RobotController.CreateRobot("BackgroundRobot1", configuration1, true, delegate(RobotController loadedRobot)
		{
			robot1 = loadedRobot;
		});
		
		RobotController robot2 = null;
		yield return RobotController.CreateRobot("BackgroundRobot2", configuration2, true, delegate(RobotController loadedRobot)
		{
			robot2 = loadedRobot;
		});
		
		callBack.Invoke(robot1, robot2);
	}
	
	IEnumerator Start()
	{
		NotificationCenter.AddObserver("NotificationPhaseStartedInterlude", OnInterludeStarted);
		NotificationCenter.AddObserver("NotificationPhaseFinishedInterlude", OnInterludeFinished);
		NotificationCenter.AddObserver("NotificationComboBar", UpdateComboBar);
		NotificationCenter.AddObserver("NotificationRobotAnimationStart", OnStartRobotAnimation);
		
		GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;
		// The robots are placed on either side of the centre and kept hidden until an interlude
		// with a full bar.
		yield return StartCoroutine(CreateRobots(gameInfo, delegate(RobotController robot0, RobotController robot1)
		{
			this.robot0 = robot0;
			this.robot1 = robot1;
			robot0.transform.position = new Vector3(1.0f, 0.0f, -1.3f);
			robot1.transform.position = new Vector3(-1.0f, 0.0f, -1.3f);
			robot0.gameObject.SetActive(false);
			robot1.gameObject.SetActive(false);
		}));
	}
	
	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this);
	}
	
	void OnInterludeStarted(Notification notification)
	{
		// Dancers only appear if the last combo-bar update reported a full bar, e.g. 1.0, and once
		// they have loaded.
		if(comboProgress >= 1.0f && robot0 != null && robot1 != null)
		{
			robot0.gameObject.SetActive(true);
			robot1.gameObject.SetActive(true);
			
			if(interludeConfetti == null)
			{
				interludeConfetti = Instantiate(InterludeConfettiPrefab) as GameObject;
				interludeConfetti.transform.localPosition = new Vector3(0.0f, 4.0f, 0.0f);
			}
			
			var systems = interludeConfetti.GetComponentsInChildren<ParticleSystem>();
			foreach(var system in systems)
			{
				system.enableEmission = true;
			}
		}
		
		// Runs even when the dancers stay hidden; PlayRobotAnimation then skips inactive robots.
		StartCoroutine(PlayRobotAnimation(lastAnimation));
	}
	
	void OnInterludeFinished(Notification notification)
	{
		if(robot0 == null || robot1 == null)
		{
			return;
		}
		
		robot0.gameObject.SetActive(false);
		robot1.gameObject.SetActive(false);
		
		// Turning emission off keeps the confetti object for the next interlude instead of
		// destroying it.
		if(interludeConfetti != null)
		{
			var systems = interludeConfetti.GetComponentsInChildren<ParticleSystem>();
			foreach(var system in systems)
			{
				system.enableEmission = false;
			}
		}
	}
	
	void OnStartRobotAnimation(Notification notification)
	{
		lastAnimation = (string)notification.Data["animation"];
		StartCoroutine(PlayRobotAnimation(lastAnimation));
	}
	
	IEnumerator PlayRobotAnimation(string animation)
	{
		// Waits one frame, then starts the animation from time zero on each robot that exists and
		// is active.
		yield return null;
	
		if(robot0 != null && robot0.gameObject.activeSelf)
		{
			robot0.StartAnimation(animation, 0.0f);
		}
		if(robot1 != null && robot1.gameObject.activeSelf)
		{
			robot1.StartAnimation(animation, 0.0f);
		}
	}
	
	void UpdateComboBar(Notification notification)
	{
		// A notification without this key leaves the previous progress unchanged.
		if(!notification.Data.Contains("comboProgress"))
		{
			return;
		}
	
		comboProgress = (float)notification.Data["comboProgress"];
	}
}
