/*
 * Drives a wall shader from the beat. Each beat resets a slider and advances through 32 patterns,
 * and Update moves the slider forward every frame. With no main camera, the wall posts its own
 * beat every half second.
 */
using UnityEngine;

public class DiscoWall : MonoBehaviour
{
	private MeshRenderer mesh;
	
	private float slider;
	
	private int patternSelection;
	
	void Start()
	{
		mesh = GetComponent<MeshRenderer>();
		
		NotificationCenter.AddObserver("NotificationDanceBeatTicked", OnBeat);
		
		if (Camera.main == null)
		{
			StartCoroutine(OnSecond());
		}
	}
	
	System.Collections.IEnumerator OnSecond()
	{
		yield return null;
		while (true)
		{
			NotificationCenter.PostNotification("NotificationDanceBeatTicked", this);
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this);
	}
	
	void Update()
	{
		// The slider rises at 0.6 per second until the next beat resets it, for example to 0.3
		// after half a second.
		slider += (Time.deltaTime * 0.6f);
		
		mesh.material.SetFloat("_Slider", slider);
	}
	
	void OnBeat(Notification notification)
	{
		slider = 0;
		
		patternSelection = ((patternSelection + 1) % 32);
		
		// Places the value at the centre of the pattern's slot; for example, pattern 3 gives 3/32
		// + 1/64 = 0.109375.
		mesh.material.SetFloat("_Pattern", (float)patternSelection / 32f + 1f / 64f);
	}
}
