/*
 * Draws a full-screen colour overlay in OnGUI. Start builds a 1x1 white texture that GUI.color
 * tints. The fade methods animate currentAlpha linearly, Set changes it at once, and the static
 * wrappers go through the singleton Instance. The returned Coroutine can be yielded to wait for a
 * fade to finish.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;

public class ScreenFade : Singleton<ScreenFade>
{
	private Color fadeColor = Color.black;
	private Texture2D fadeOutTexture;
	/// <summary>
	/// In OnGUI, a lower GUI.depth draws on top, so -1000 keeps the overlay above the usual GUI.
	/// </summary>
	private int drawDepth = -1000;
	private float currentAlpha;

	private void Start()
	{
		fadeOutTexture = new Texture2D(1, 1);
		Color[] colors = new Color[]{Color.white};
		fadeOutTexture.SetPixels(colors);
		fadeOutTexture.Apply();
	}

	public static Coroutine Fadeout(float duration, Color color)
	{
		return Instance.StartFadeout(duration, color);
	}

	public static Coroutine Fadein(float duration)
	{
		return Instance.StartFadein(duration);
	}

	public static void Set(float value, Color color)
	{
		Instance.SetFade(value, color);
	}

	public Coroutine StartFadeout(float duration, Color color)
	{
		fadeColor = color;
		// Stops a fade still running, and starts from the current alpha, so a fade begun mid-way
		// continues from where the screen is instead of jumping or fighting the other.
		StopAllCoroutines();
		return StartCoroutine(PerformFadeRoutine(currentAlpha, 1.0f, duration));
	}

	public Coroutine StartFadein(float duration)
	{
		StopAllCoroutines();
		// A fade-in keeps the last fadeColor.
		return StartCoroutine(PerformFadeRoutine(currentAlpha, 0.0f, duration));
	}

	public void SetFade(float value, Color color)
	{
		fadeColor = color;
		currentAlpha = value;
	}

	/// <summary>
	/// Progress is linear, so going from 0 to 1 over 0.5 s gives an alpha of 0.5 at 0.25 s. A
	/// duration of zero or less skips the loop and sets the target at once.
	/// </summary>
	private IEnumerator PerformFadeRoutine(float from, float to, float duration)
	{
		float time = 0.0f;

		while(time < duration)
		{
			time += Time.deltaTime;
			float progress = time / duration;
			currentAlpha = Mathf.Lerp(from, to, progress);

			yield return 0;
		}

		currentAlpha = to;
	}

	private void OnGUI()
	{
		// Nothing is drawn at zero alpha, and the previous GUI depth is restored after drawing.
		if(currentAlpha <= 0.0f)
		{
			return;
		}

		GUI.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, currentAlpha);
		var oldDepth = GUI.depth;
		GUI.depth = drawDepth;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture, ScaleMode.StretchToFill, true);
		GUI.depth = oldDepth;
	}
}
