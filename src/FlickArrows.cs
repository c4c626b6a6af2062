/*
 * Exposes progress, alpha and rotation for an arrow renderer. Progress and alpha are pushed to its
 * material as shader floats. Setting the rotation also mirrors the arrows vertically when the
 * angle lies between 90 and 270 degrees.
 */
using UnityEngine;

public class FlickArrows : MonoBehaviour
{
	public Renderer arrows;
	
	private Material arrowMaterial;

	/// <summary>
	/// Reads the renderer's material once and caches it. Returns null while arrows is unassigned,
	/// and the setters then only store their value.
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
			// The angle is read back from localEulerAngles, which Unity keeps between 0 and 360.
			// So a rotation of -90 reads as 270 and is not mirrored, while 180 is.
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
