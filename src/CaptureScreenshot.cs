/*
 * Pressing z saves a screenshot at six times screen resolution to a fixed file path.
 */
using UnityEngine;
 
public class CaptureScreenshot : MonoBehaviour 
{
	void Update() 
	{
		if(Input.GetKeyDown("z"))
		{	
			Debug.Log("CaptureScreenshot");
			int superSize = 6;
			Application.CaptureScreenshot("C:\\Projects\\robotdanceparty_assets\\Renders\\Screenshot.PNG", superSize);
		}
	}
}
