using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stage camera sweep: switches between the stage cameras in turn, each for an equal share of the
/// sweep time, until stopped. Stopped, the first camera shows.
/// </summary>
public class MovingCameras : MonoBehaviour
{
	public List<Camera> cameras = new List<Camera>();

	public void Play(float time = 7.0f)
	{
		Stop();
		StartCoroutine("SwitchCameras", time);
	}

	public void Stop()
	{
		StopCoroutine("SwitchCameras");
		ShowCamera(0);
	}

	private IEnumerator SwitchCameras(float time)
	{
		int index = 0;
		while (cameras.Count > 0)
		{
			ShowCamera(index);
			yield return new WaitForSeconds(time / cameras.Count);
			index = (index + 1) % cameras.Count;
		}
	}

	private void ShowCamera(int index)
	{
		for (int i = 0; i < cameras.Count; i++)
		{
			cameras[i].enabled = (i == index);
		}
	}
}
