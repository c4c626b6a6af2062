using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One freestyle touch gesture, from touch-down to release, with the regions it passed.
/// </summary>
public class Move
{
	public int moveId;
	public MoveType moveType;
	public TimeInfo timeInfo;

	// Time.time values; processTime is when the move is posted, -1 once it has been.
	public float startTime;
	public float releaseTime;
	public float processTime;

	// Transformed viewport coordinates (-1 to 1).
	public Vector3 startPosition;
	public Vector3 releasePosition;

	public RegionType startRegion;
	public List<RegionType> movePath = new List<RegionType>();
}
