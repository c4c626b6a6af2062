using UnityEngine;

/// <summary>
/// Dance editor helper: a lattice of hexagon centres that dragged buttons snap to. Rows are
/// rowHeight apart and every other row is shifted by half a cell.
/// </summary>
public class HexagonGrid : MonoBehaviour
{
	public float cellWidth = 100f;
	public float rowHeight = 86.6f;

	public Vector3 GetNearestPoint(Vector3 position)
	{
		// The nearest point lies in the nearest row or one of its two neighbours.
		int nearestRow = Mathf.FloorToInt(position.y / rowHeight + 0.5f);
		Vector3 nearest = Vector3.zero;
		float nearestDistance = float.MaxValue;

		for (int row = nearestRow - 1; row <= nearestRow + 1; row++)
		{
			float offset = (row % 2 == 0) ? 0f : cellWidth / 2f;
			float column = Mathf.FloorToInt((position.x - offset) / cellWidth + 0.5f);
			Vector3 point = new Vector3(column * cellWidth + offset, row * rowHeight, 0f);

			float distance = (point - position).sqrMagnitude;
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = point;
			}
		}
		return nearest;
	}
}
