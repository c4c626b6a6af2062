/*
 * Controls an arrow renderer's shader progress and alpha, and its rotation about Z. Rotations
 * between 90 and 270 degrees also mirror the arrows vertically.
 */
using UnityEngine;

public class TurnArrows : MonoBehaviour
{
	public Renderer arrows;
	
	private Material arrowMaterial;

	/// <summary>
	/// Caches the renderer's material on first use. Returns null while arrows is unassigned, so
	/// Progress and Alpha then only store their values.
	/// </summary>
	Material ArrowMaterial
	{
		get
		{
			if (arrowMaterial == null && arrows != null)
			{
				arrowMaterial = arrows.material;
			}
			
			return arrowMaterial;
		}
	}
	
	private float progress;
	
	public float Progress
	{
		get { return progress; }
		set 
		{
			progress = value;
			
			if (ArrowMaterial != null)
			{
				ArrowMaterial.SetFloat("_Progress", progress);
			}
		}
	}
	
	public float Rotation
	{
		get
		{
			return transform.localRotation.eulerAngles.z;
		}
		
		set
		{
			// localEulerAngles reads back between 0 and 360, so a value of -90 becomes 270 and is
			// not mirrored, while 180 is mirrored.
			transform.localRotation = Quaternion.Euler(0, 0, value);
			float angle = transform.localEulerAngles.z;
			
			transform.localScale = Vector3.one;
			if (angle > 90 && angle < 270)
			{
				transform.localScale = new Vector3(1,-1,1);
			}
		}
	}
	
	
	private float alpha = 1;
	
	public float Alpha
	{
		get { return alpha; }
		set 
		{
			alpha = value;
			
			if (ArrowMaterial != null)
			{
				ArrowMaterial.SetFloat("_Alpha", alpha);
			}
		}
	}
}
