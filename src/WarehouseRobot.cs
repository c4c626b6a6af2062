/*
 * Plays the robot's pick-up animation, puts the box in its right hand after pickUpBoxTime, and
 * starts the box's drop at drowBoxTime after the pick-up began. SkipPickupBox cancels that
 * sequence and plays a skip idle no sooner than 0.25 s after the pick-up started.
 */
using UnityEngine;
using System.Collections;

public class WarehouseRobot : MonoBehaviour
{
	public float pickUpBoxTime;
	public float drowBoxTime;
	
	public WarehousBox box;

	public Transform rightHandEndPoint;
	public Transform leftHandEndPoint;
	private Animator animator;
	
	private float idleSkipAnimationTime;
	
	void Start()
	{
		animator = GetComponentInChildren<Animator>();
		animator.Play("idle_inspect");
	}
	
	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this);
	}
	
	public void PickupBox()
	{
		animator.CrossFade("deliverbox_top_left", 0.2f);
		idleSkipAnimationTime = Time.time;
		StartCoroutine("PickupBoxProcess");
	}
	
	public Coroutine SkipPickupBox()
	{
		// Stops only this robot's sequence; a drop already started on the box keeps running.
		StopCoroutine("PickupBoxProcess");

		return StartCoroutine(StartIdleSkipAnimation());
	}
	
	
	private IEnumerator PickupBoxProcess()
	{
		yield return new WaitForSeconds(pickUpBoxTime);
		
		// The box goes midway between the hands, lowered by 0.2 units.
		Vector3 handsMidPoint = Vector3.Lerp(rightHandEndPoint.position, leftHandEndPoint.position, 0.5f);
		handsMidPoint += Vector3.up * -0.2f;
		box.GrabBox(rightHandEndPoint, handsMidPoint);
		
		// drowBoxTime is counted from the start of the pick-up, so the time already waited is
		// subtracted.
		yield return new WaitForSeconds(drowBoxTime - pickUpBoxTime);
		
		box.StartCoroutine("PlayDropbox");
	}
	
	private IEnumerator StartIdleSkipAnimation()
	{
		// Skipping 0.1 s after pick-up waits 0.15 s; skipping after 1 s gives a negative value,
		// which the clamp turns into 0.
		float waitTime = 0.25f - (Time.time - idleSkipAnimationTime);
		waitTime = Mathf.Clamp(waitTime, 0, 0.25f);
		
		yield return new WaitForSeconds(waitTime);
		
		animator.Play("idle_inspect_skip");
	}
}
