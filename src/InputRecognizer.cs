using System.Collections;
using UnityEngine;

/// <summary>
/// Judges the freestyle moves: a tap on the beat grows the move chain one level deeper and scores
/// that level's good score, a tap off the beat scores its bad score and starts the chain again. The
/// robot dances the move for the tapped body region.
/// </summary>
public class InputRecognizer : MonoBehaviour
{
	public RobotController robotController;
	public TapRegion tapRegion;

	// Freestyle statistics, counted from the start of each freestyle phase.
	public int maxDepth;
	public int completedMoves;
	public int tapsOnBeat;
	public int tapsOffBeat;

	private int depth;

	void Start()
	{
		NotificationCenter.AddObserver("OnMoveFinished", OnMoveFinished);
		NotificationCenter.AddObserver(TimelineElement.NotificationPhaseStartedFreestyle, OnFreestyleStarted);
	}

	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this);
	}

	private void OnFreestyleStarted(Notification notification)
	{
		maxDepth = 0;
		completedMoves = 0;
		tapsOnBeat = 0;
		tapsOffBeat = 0;
		depth = 0;
	}

	private void OnMoveFinished(Notification notification)
	{
		Move move = (Move)notification.Data["move"];

		// Distance in sixteenths to the nearest whole beat (0 to 8). On the beat means inside the
		// hit window around it; good means close enough for the bigger popup.
		int sixteenth = move.timeInfo.CurrentBeat % 16;
		int distance = Mathf.Min(sixteenth, 16 - sixteenth);
		bool onBeat = distance * 2 <= GameConstants.FreestyleBeatsHitWindow;
		bool isGood = 1f - distance / 8f >= GameConstants.FreestyleHitWindowGood;

		FreestyleAnimationLevelsDTO level = Singleton<GameParameters>.Instance.GameInfo.GetFreestyleAnimationForDepth(depth);

		Hashtable gestureData = new Hashtable();
		gestureData["position"] = move.releasePosition;
		gestureData["treeDepth"] = depth;
		gestureData["name"] = level.LevelName;
		gestureData["color"] = level.GetColor();
		gestureData["isGood"] = onBeat && isGood;

		if (onBeat)
		{
			gestureData["score"] = level.GoodScore;
			tapsOnBeat++;
			depth++;
			maxDepth = Mathf.Max(maxDepth, depth);
		}
		else
		{
			gestureData["score"] = level.BadScore;
			tapsOffBeat++;
			depth = 0;
		}
		completedMoves++;

		robotController.PlayMove(move.startRegion);

		NotificationCenter.PostNotification("OnGestureFinished", this, gestureData);
	}
}
