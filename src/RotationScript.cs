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
	/// Turns by angle degrees about Y, eased in and out over 1 / speed seconds, then snaps to the
	/// exact end rotation.
	/// </summary>
	public IEnumerator Rotate()
	{
		Vector3 axis = new Vector3(0,1,0);
		
		float rotAngle = 0;
		float totalRot = 0;
		float time = 0;
		
		Quaternion startRot = transform.rotation;
		
		while (totalRot < 1) 
		{
			// Each step is what SmoothStep of the elapsed fraction of the turn adds, so the steps
			// sum to 1 once 1 / speed seconds have passed, at any frame rate.
			time += speed * Time.deltaTime;
			rotAngle = Mathf.SmoothStep(0, 1, time) - totalRot;
			
			totalRot += rotAngle;
			
			transform.Rotate(axis, rotAngle * angle);
			
			yield return 0;
		}
		
		// Removes what rounding leaves from the steps; only Y changes from the start rotation.
		transform.rotation = Quaternion.Euler(new Vector3(startRot.eulerAngles.x, startRot.eulerAngles.y + angle, startRot.eulerAngles.z));
	}
}
