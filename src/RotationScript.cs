using UnityEngine;
using System.Collections;

public class RotationScript : MonoBehaviour {
	
	public float angle = 90.0f;
	public float speed = 1.5f;
	
	public void Start()
	{
		StartCoroutine("Rotate");
	}
	
	/// <summary>
	/// Turns by angle degrees about Y, eased per frame, then snaps to the exact end rotation.
	/// </summary>
	public IEnumerator Rotate()
	{
		Vector3 axis = new Vector3(0,1,0);
		
		float rotAngle = 0;
		float totalRot = 0;
		
		Quaternion startRot = transform.rotation;
		
		while (totalRot < 1) 
		{
			// Each step is SmoothStep of the frame fraction, and the loop ends once the steps sum
			// to at least 1.
			rotAngle = Mathf.SmoothStep(0, 1, speed * Time.deltaTime);
			
			totalRot += rotAngle;
			
			transform.Rotate(axis, rotAngle * angle);
			
			yield return 0;
		}
		
		// Removes any overshoot from the last step; only Y changes from the start rotation.
		transform.rotation = Quaternion.Euler(new Vector3(startRot.eulerAngles.x, startRot.eulerAngles.y + angle, startRot.eulerAngles.z));
	}
}
