/*
 * Maps screen and world points into a viewport space centred on zero, and tests whether a 2D point
 * lies inside a polygon.
 */
using UnityEngine;

public class InputUtils 
{
	public static Vector3 ScreenToTransformedViewport(Camera camera, Vector3 screenPosition)
	{
		Vector3 viewport = camera.ScreenToViewportPoint(screenPosition);
		// Turns viewport 0..1 into -1..1; for example, 0.25 becomes -0.5. z is doubled but not
		// shifted.
		viewport *= 2.0f;
		viewport.x -= 1.0f;
		viewport.y -= 1.0f;
		return viewport;
	}

	public static Vector3 WorldToTransformedViewport(Camera camera, Vector3 worldPosition)
	{
		Vector3 viewport = camera.WorldToViewportPoint(worldPosition);
		viewport *= 2.0f;
		viewport.x -= 1.0f;
		viewport.y -= 1.0f;
		return viewport;
	}
	
	public static bool IsPointInPolygon(Vector2[] polygonVertices, Vector2 point)
	{
		bool isInside = false;
		
		// Even-odd ray test: j trails i, so the closing edge from the last vertex to the first is
		// checked too. An empty array returns false. The y comparison rules out a zero divisor
		// before the division runs.
		for (int i = 0, j = polygonVertices.Length - 1; i < polygonVertices.Length; j = i++) 
		{
			Vector2 Vi = polygonVertices[i];
			Vector2 Vj = polygonVertices[j];
			
			if ( ( Vi.y > point.y ) != ( Vj.y > point.y) &&
                (point.x < (Vj.x - Vi.x) * (point.y - Vi.y) / (Vj.y - Vi.y) + Vi.x) )
            {
				isInside = !isInside;
            }
		}
		
		return isInside;
	}
}
