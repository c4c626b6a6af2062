/*
 * Records the robot's moves into a ReplayDTO as audio-timestamped entries and plays them back in
 * step with the dance's audio time. Create builds it on a new GameObject with an AudioSource
 * holding the dance clip. StartRecording trims entries from the start time onward and subscribes
 * to the robot controller's record events. PlayReplay unsubscribes and runs a coroutine that fires
 * each later move once the dance reaches its time. SetTime moves the start point that both steps
 * use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DanceReplayRecorder : MonoBehaviour
{
	private ReplayDTO replayData;
	private Dance dance;
	public RobotController robotController;

	private float startTime;

	public DanceReplayRecorder ()
	{
	}
	public static DanceReplayRecorder Create(Dance dance, RobotController robotController, ReplayDTO replayData) {
		DanceReplayRecorder recorder = new GameObject("DanceReplayRecorder").AddComponent<DanceReplayRecorder>();
		recorder.gameObject.AddComponent<AudioSource>();
		recorder.dance = dance;
		recorder.robotController = robotController;
		recorder.replayData = replayData;

		recorder.audio.clip = dance.GetAudioClip();
		recorder.startTime = 0f;

		return recorder;
	}
	public void StartRecording() {
		// Keeps only moves strictly before startTime. For example, with startTime 10 a move at 9.5
		// is kept while moves at 10 and 12 are dropped, so recording resumes from that point.
		replayData.MovePlayList = replayData.MovePlayList.FindAll(m => m.AudioTime < startTime);
		robotController.RecordRobotMoveAnimation += RecordMove;
		robotController.RecordErrorMoveAnimation += RecordErrorMove;
	}

	public ReplayDTO GetReplayDTO {
		get {
			return replayData;
		}
	}

	private void WriteMoveToFile(ReplayDTO.ReplayMoveDTO replayMove) {
	}

	private void RecordMove(string animationName) {
		ReplayDTO.ReplayMoveDTO replayMove = new ReplayDTO.ReplayMoveDTO(animationName, dance.AudioTime);
		replayData.MovePlayList.Add(replayMove);
	}
	
	private void RecordErrorMove() {
		// The "ERROR" name marks error feedback so playback can tell it apart from named
		// animations.
		ReplayDTO.ReplayMoveDTO replayMove = new ReplayDTO.ReplayMoveDTO("ERROR", dance.AudioTime);
		replayData.MovePlayList.Add(replayMove);
	}
	
	[ContextMenu("Replay")]
	public void PlayReplay() {
		robotController.RecordRobotMoveAnimation -= RecordMove;
		robotController.RecordErrorMoveAnimation -= RecordErrorMove;

		// Started by name so that Stop can halt it with the string overload of StopCoroutine.
		StartCoroutine("PlayingReplay");
	}
	
	public void Stop() {
		StopCoroutine("PlayingReplay");
	}

	public void SetTime(float time) {
		this.startTime = time;
	}

	IEnumerator PlayingReplay() {
		// Strictly after startTime, so a move stamped exactly at startTime is not replayed.
		var playList = replayData.MovePlayList.FindAll(m=>m.AudioTime > startTime);

		foreach(var move in playList) {
			// Waits one frame at a time until the dance audio reaches this move's timestamp.
			while(move.AudioTime > dance.AudioTime) {
				yield return null;
			}


			if(move.Name == "ERROR") {
				robotController.PlayErrorFeedBackAnimation();
			} else {
				robotController.StartAnimation(move.Name, 0f);
			}

		}
		// After the last move, the coroutine stays alive until this recorder's own AudioSource
		// stops playing.
		while(audio.isPlaying) {
			yield return null;
		}
	}
}
