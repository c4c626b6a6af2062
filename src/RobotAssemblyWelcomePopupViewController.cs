/*
 * Closes this popup when its OK button is clicked, after playing the back-button sound.
 */
using UnityEngine;

public class RobotAssemblyWelcomePopupViewController : FENRIREX.ViewController 
{
	public void btn_ok_OnClick ()
	{
		AudioController.Play ("Btn_Back");
		this.gameObject.SetActive(false);
	}
}
