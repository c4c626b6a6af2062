/*
 * Moves this object along a spline through fixed scene points plus one final target point, with
 * pacing set by an animation curve. Awake captures the control positions once; each
 * MoveTargetSpline call adds the target, rebuilds the line and starts the Move coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using System.Linq;

public class FollowSpline : MonoBehaviour {
	public AnimationCurve moveCurve;
	public int segments;

	public List<Transform> splinePoints;

	private List<Vector3> points = new List<Vector3>();
	private VectorLine vectorLine;
	private float moveTotalTime;
    private bool isRobotAdded;

	void Awake () {
		points = new List<Vector3>();
		foreach (var point in splinePoints) {
			points.Add(point.position);
		}
	}

	public float MoveTime {
		get {
			return moveTotalTime;
		}
	}

	public void MoveTargetSpline(float moveTime, bool moveBackwards = false) {
        var targetPos = Vector3.zero;
        // While isRobotAdded is set, the target stays at the world origin; otherwise the torso of
        // the Robot named PlayerRobot is used.
        if(!isRobotAdded) {
		    var robots = FindObjectsOfType<Robot> ().ToList ();
		    var target = robots.Find (r => r.name == "PlayerRobot");
            var robotTorso = target.GetTorsoTransform();
            targetPos = robotTorso.position;
        }

		moveTotalTime = moveTime;
		CaculateSpline(targetPos);
		StartCoroutine(Move(moveBackwards));
	}

	private IEnumerator Move(bool moveBackwards) {
		var currentTime = 0f;
		while (currentTime < moveTotalTime) {
			if (!moveBackwards) {
				// The curve is read at elapsed seconds, and its value is used as the 0-1 fraction
				// along the line, so its keys are read over 0 to moveTime.
				transform.position = vectorLine.GetPoint3D01(moveCurve.Evaluate(currentTime));
			} else {
				transform.position = vectorLine.GetPoint3D01(moveCurve.Evaluate(moveTotalTime-currentTime));
			}
            currentTime += Time.deltaTime;
			yield return null;
		}
	}

	private void CaculateSpline(Vector3 targetPos) {
		// The target is a control point only for this build; removing it below lets the next call
		// start from the Awake points.
		points.Add(targetPos);
		// The line of an earlier move goes, so repeated moves do not pile up lines either.
		VectorLine.Destroy(ref vectorLine);
		vectorLine = new VectorLine("FollowSpline", new Vector3[segments+1], null, 2f);
		vectorLine.MakeSpline(points.ToArray(), segments);
		points.RemoveAt(points.Count-1);
	}
}
