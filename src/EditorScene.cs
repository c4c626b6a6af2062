using UnityEngine;

public class EditorScene : MonoBehaviour {
	public RobotController playerRobotController;
	
	// Use this for initialization
	void Start () {
		// Builds a player robot from the "RobotB-Boy" configuration; the field is set only when
		// the asynchronous callback fires.
		RobotConstructorUtil.Configuration robotConfiguration = new RobotConstructorUtil.Configuration("RobotB-Boy");
		RobotController.CreateRobot("PlayerRobot", robotConfiguration, true, (robotController) =>
		{
			playerRobotController = robotController;
		});
	}

	// Update is called once per frame
	void Update () {
	
	}
}
