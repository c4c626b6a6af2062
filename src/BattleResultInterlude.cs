/*
 * Stages the end-of-battle result sequence. PlayResultInterlude starts a coroutine that starts the
 * result camera, places the robots at x=1 and x=-1 turned toward each other, and flickers the
 * spotlight between mirrored positions. After SpotLightSwitchingTime it plays the win or lose
 * sound and animations and stops the flicker. It then places the light at its starting x, mirrored
 * if the player lost, and calls the callback after ShowResultWaitingTime.
 */
using UnityEngine;
using System.Collections;

public class BattleResultInterlude : MonoBehaviour {

	public BattleResultsViewController battleResultsViewController;
	public MovingCameras resultMovingCamera;

	public Transform lightSpot;
	public float CameraSwitchingTime = 7.0f;
	public float SpotLightSwitchingTime = 3.0f;
	public float ShowResultWaitingTime = 4.0f;

	/// <summary>
	/// Only logs missing references.
	/// </summary>
	void Start() {
		if ( resultMovingCamera == null ) {
			Debug.LogError("No current resultMovingCamera has been set");
		}
		if ( lightSpot == null ) {
			Debug.LogError("No current lightSpot has been set");
		}
	}

	public void PlayResultInterlude(RobotController playerRobotController, RobotController opponentRobotController, bool playerWin, System.Action doneCallback) {
		StartCoroutine(PlayRoutine(doneCallback, playerWin, playerRobotController, opponentRobotController));

	}

	private IEnumerator PlayRoutine(System.Action doneCallback, bool playerWin, RobotController playerRobotController, RobotController opponentRobotController) {

		resultMovingCamera.Play(CameraSwitchingTime);

		AudioController.Play("BattleOutcome");

		playerRobotController.transform.position = new Vector3( 1, 0, 0 );
		opponentRobotController.transform.position = new Vector3( -1, 0, 0 );
		playerRobotController.transform.rotation = Quaternion.AngleAxis( -20, Vector3.up );
		opponentRobotController.transform.rotation = Quaternion.AngleAxis( 20, Vector3.up );
		// Read before the flicker starts, so the final placement below begins from the starting
		// position, whichever side the flicker ended on.
		Vector3 lightSpotPos = lightSpot.transform.position;

		lightSpot.gameObject.SetActive(true);
		// Started by name so that the StopCoroutine call after the wait can stop it; the two
		// strings must match.
		StartCoroutine("ToggelLightSpot");

		yield return new WaitForSeconds(SpotLightSwitchingTime);

		if(playerWin)
		{
		    AudioController.Play("WinMusic");
		    AudioController.Play("WinCheering");
			battleResultsViewController.PlayCeilingSparksParticle();
			playerRobotController.StartAnimation( "win_start", 0f );
			opponentRobotController.StartAnimation( "lose_start", 0f );
		}
		else
		{
		    AudioController.Play("LoseMusic");
	 	    AudioController.Play("LoseCheering");
			playerRobotController.StartAnimation( "lose_start", 0f );
			opponentRobotController.StartAnimation( "win_start", 0f );
		}
		StopCoroutine("ToggelLightSpot");

		// For example, a light starting at x=2 returns to x=2 on a win and moves to x=-2 on a
		// loss.
		if(!playerWin)
			lightSpotPos.x *= -1;
		lightSpot.transform.position = lightSpotPos;
				
		yield return new WaitForSeconds(ShowResultWaitingTime);

		// A null callback is allowed; the sequence then just ends.
		if(doneCallback != null)
			doneCallback();
	}

	private IEnumerator ToggelLightSpot ()
	{
		Vector3 lightSpotPos = lightSpot.transform.position;

		// Runs until this object is deactivated or the coroutine is stopped by name. Each pass
		// flips x, so the light swaps sides every quarter second.
		while (gameObject.activeSelf) {
			lightSpotPos.x *= -1;
			lightSpot.transform.position = lightSpotPos;
			yield return new WaitForSeconds(0.25f);
		}
	}
}
