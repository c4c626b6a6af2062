/*
 * Animates a floating score popup over one second, starting from the position and scale captured
 * in Awake. The label or sprite alpha fades out, while the popup eases up by upSpeed and scales
 * toward growthSize.
 */
using UnityEngine;

public class ScoreLabel : MonoBehaviour {

	private float lifeTime;
	public Vector3 startPosition = Vector3.zero;
	
	private float lifeDuration = 1f;
	private Vector3 startScale = Vector3.one;
	public float growthSize = 1f;
	public float upSpeed = 50;

	private void Awake() {
		startPosition = transform.localPosition;
		startScale = transform.localScale;
	}
	
	private void Update () {
		lifeTime += Time.deltaTime;
		float n = lifeTime / lifeDuration;
		
		
		UILabel label = GetComponent<UILabel>();
		if(label != null) {
			// Quadratic fade: halfway through, n = 0.5 and alpha is 0.75.
			label.alpha = 1 - n*n;
		}
		UISprite sprite = GetComponent<UISprite>();
		if(sprite != null) {
			sprite.alpha = 1 - n*n;
		}
		
		// Eases out as 1 - (1 - n)^2, so at n = 0.5 the popup has covered 0.75 of its rise and
		// growth.
		n = 1 - n;
		n *= n;
		n = 1 - n;
		transform.localPosition = Vector3.Lerp(startPosition, startPosition + Vector3.up * upSpeed, n);
		transform.localScale = Vector3.Lerp(startScale, startScale * growthSize, n);
	}
}
