using UnityEngine;
using System.Collections;

public class SwipedButton : MonoBehaviour 
{	
	/// <summary>
	/// Coroutines cannot start on inactive objects, so inactive buttons are skipped.
	/// </summary>
	public void StartMoving(Vector3 direction)
	{
		if(gameObject.activeSelf)
		{
			StartCoroutine(MoveRoutine(direction));
		}
	}

	/// <summary>
	/// Over 0.3 s the sprite moves 200 units along the direction while alpha falls quadratically,
	/// for example to 0.25 at half time.
	/// </summary>
	private IEnumerator MoveRoutine(Vector3 direction)
	{
		UISprite sprite = GetComponent<UISprite>();

		Vector3 startPos = transform.localPosition;
		Vector3 endPos = transform.localPosition + direction.normalized * 200f;

		float duration = 0.3f;
		float time = 0;

		while(time < duration)
		{
			time += Time.deltaTime;
			float progress = Mathf.Clamp01(time/duration);
			progress = 1f - progress;
			progress = progress * progress;

			sprite.alpha = progress;
			transform.localPosition = Vector3.Lerp(startPos, endPos, 1f - progress);

			yield return 0;
		}
		
		// The last frame can overshoot the duration; the clamp keeps it at the target, and alpha
		// is set to exactly 0 at the end.
		sprite.alpha = 0f;
	}
}
