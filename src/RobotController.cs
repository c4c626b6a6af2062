using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Drives the robot in the dance and battle scenes: its dance moves, the special dance animations
/// and the error shake. Live moves are reported through the record events; moves a replay plays
/// through StartAnimation are not.
/// </summary>
public class RobotController : MonoBehaviour
{
	private const float ShakeDuration = 0.4f;
	private const float ShakeDistance = 0.05f;

	public Robot robot;

	public event Action<string> RecordRobotMoveAnimation;
	public event Action RecordErrorMoveAnimation;

	private bool listenToUserInput;

	private float shakeTime;
	private Vector3 shakeOrigin;

	/// <summary>
	/// Builds the robot named name from the configuration and calls back with its controller
	/// before the returned coroutine ends. With listenToUserInput the robot dances to the
	/// player's button hits and shakes on misses.
	/// </summary>
	public static Coroutine CreateRobot(string name, RobotConstructorUtil.Configuration configuration, bool listenToUserInput, Action<RobotController> onLoaded)
	{
		return Singleton<RobotConstructorUtil>.Instance.BuildRobot(name, configuration, true, delegate(Robot loadedRobot)
		{
			RobotController robotController = loadedRobot.GetComponent<RobotController>();
			robotController.listenToUserInput = listenToUserInput;
			onLoaded(robotController);
		});
	}

	#region Mono Events
	void Start()
	{
		NotificationCenter.AddObserver("NotificationRobotAnimationStart", OnRobotAnimationStart);
		NotificationCenter.AddObserver("NotificationErrorFeedBackAnimation", OnErrorFeedBack);

		if (listenToUserInput)
		{
			NotificationCenter.AddObserver(ButtonInput.NotificationButtonHit, OnButtonHit);
			NotificationCenter.AddObserver(ButtonInput.NotificationButtonMissed, OnErrorFeedBack);
		}
	}

	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this);
	}

	void Update()
	{
		if (shakeTime <= 0f)
		{
			return;
		}

		// Side to side, fading out, then back to where the shake started.
		shakeTime -= Time.deltaTime;
		float offset = 0f;
		if (shakeTime > 0f)
		{
			offset = Mathf.Sin(shakeTime * 60f) * ShakeDistance * shakeTime / ShakeDuration;
		}
		transform.localPosition = shakeOrigin + Vector3.right * offset;
	}
	#endregion

	/// <summary>
	/// Plays an animation; fadeLength is the time it blends in over (0 switches at once).
	/// </summary>
	public void StartAnimation(string animationName, float fadeLength = 0f)
	{
		robot.Play(animationName, fadeLength);
	}

	/// <summary>
	/// A live dance move for the body region the player tapped, e.g. "dance_leftarm".
	/// </summary>
	public void PlayMove(RegionType region)
	{
		PlayLiveAnimation("dance_" + region.ToString().ToLower());
	}

	public void PlayErrorFeedBackAnimation()
	{
		// A shake that is still running keeps its origin.
		if (shakeTime <= 0f)
		{
			shakeOrigin = transform.localPosition;
		}
		shakeTime = ShakeDuration;
	}

	private void PlayLiveAnimation(string animationName)
	{
		StartAnimation(animationName);

		if (RecordRobotMoveAnimation != null)
		{
			RecordRobotMoveAnimation(animationName);
		}
	}

	#region Notifications
	private void OnRobotAnimationStart(Notification notification)
	{
		PlayLiveAnimation((string)notification.Data["animation"]);
	}

	private void OnErrorFeedBack(Notification notification)
	{
		PlayErrorFeedBackAnimation();

		if (RecordErrorMoveAnimation != null)
		{
			RecordErrorMoveAnimation();
		}
	}

	private void OnButtonHit(Notification notification)
	{
		// The move follows the body region under the button.
		if (TapRegion.Instance == null)
		{
			return;
		}

		TapRegion.TapRegionPolygon region = TapRegion.Instance.GetRegionContainingPosition((Vector3)notification.Data["screenPosition"]);
		if (region != null)
		{
			PlayMove(region.tapRegionType);
		}
	}
	#endregion
}
