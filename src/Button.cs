using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// A beat button on a dance timeline. It shows ButtonLeadInTime before its beat, fades in, and its
/// hit indicator ring closes on it at the beat. The ButtonInput for its type judges the touches;
/// the timeline callbacks are passed on to it.
/// </summary>
public class Button : TimelineElement
{
	public enum ButtonType
	{
		Tap,
		Swipe,
		Slide
	}

	public enum HitState
	{
		Perfect,
		Good,
		Early,
		Late,
		Miss,
		Progress
	}

	public ButtonType buttonType;

	// Slide buttons: how often the slide runs its path, and the target moving along it.
	public int slideCylesAmount = 1;
	public GameObject slideGhost;

	public VectorLine HitIndicatorLine;
	public VectorLine SlideVectorLine;

	private UISprite sprite;
	private ButtonInput buttonInput;
	private ButtonMaterials buttonMaterials;

	public UISprite Sprite
	{
		get
		{
			if (sprite == null)
			{
				sprite = GetComponent<UISprite>();
			}
			return sprite;
		}
	}

	#region Inherited and Overrides
	// Awake rather than Start: a battle turn starts the song at a later section, where a button
	// shows as soon as it is switched on, before it would have started.
	void Awake()
	{
		buttonMaterials = FindObjectOfType<ButtonMaterials>();

		// The ring is drawn in the button's own space.
		HitIndicatorLine = new VectorLine("HitIndicator", new Vector3[GameConstants.ButtonHitIndicatorSegments + 1], buttonMaterials.hitIndicatorMaterial, GameConstants.ButtonHitIndicatorWidth);
		HitIndicatorLine.vectorObject.transform.parent = transform;
		HitIndicatorLine.vectorObject.transform.localPosition = Vector3.zero;
		HitIndicatorLine.vectorObject.transform.localScale = Vector3.one;
		HitIndicatorLine.vectorObject.layer = gameObject.layer;
		DrawHitIndicator(GameConstants.ButtonHitIndicatorSizeStart);

		if (buttonType == ButtonType.Slide)
		{
			UpdateSplineLine();
		}
	}

	/// <summary>
	/// The button is on screen from ButtonLeadInTime before its beat until its duration after it.
	/// </summary>
	public override int GetStartTime()
	{
		return this.time - GameConstants.ButtonLeadInTime;
	}

	public override int GetDuration()
	{
		return GameConstants.ButtonLeadInTime + this.duration;
	}

	protected override void OnElementTimeEntered(TimeInfo timeInfo)
	{
		gameObject.SetActive(true);
		collider.enabled = true;

		base.OnElementTimeEntered(timeInfo);

		UpdateAppearance(timeInfo);
		GetButtonInput().OnButtonEntered(timeInfo);
	}

	protected override void OnElementTimeInside(TimeInfo timeInfo)
	{
		base.OnElementTimeInside(timeInfo);

		UpdateAppearance(timeInfo);
		GetButtonInput().OnButtonUpdate(timeInfo);
	}

	protected override void OnElementTimeExited(TimeInfo timeInfo)
	{
		base.OnElementTimeExited(timeInfo);

		GetButtonInput().OnButtonExited(timeInfo);
		gameObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// The input for the button's type, added the first time it is asked for.
	/// </summary>
	public ButtonInput GetButtonInput()
	{
		if (buttonInput == null)
		{
			buttonInput = GetComponent<ButtonInput>();
		}

		if (buttonInput == null)
		{
			switch (buttonType)
			{
			case ButtonType.Tap:
				buttonInput = gameObject.AddComponent<TapButtonInput>();
				break;
			case ButtonType.Swipe:
				buttonInput = gameObject.AddComponent<SwipeButtonInput>();
				break;
			case ButtonType.Slide:
				buttonInput = gameObject.AddComponent<SlideButtonInput>();
				break;
			}
		}
		return buttonInput;
	}

	/// <summary>
	/// Distance in seconds from the beat, positive when late: within 0.1 s Perfect, within 0.2 s
	/// Good, within 0.4 s Early or Late, beyond that Miss.
	/// </summary>
	public HitState GetHitState(float distanceFromPerfectTime)
	{
		float distance = Mathf.Abs(distanceFromPerfectTime);

		if (distance <= GameConstants.ButtonHitWindowPerfect)
		{
			return HitState.Perfect;
		}
		if (distance <= GameConstants.ButtonHitWindowGood)
		{
			return HitState.Good;
		}
		if (distance <= GameConstants.ButtonHitWindowBad)
		{
			return distanceFromPerfectTime < 0f ? HitState.Early : HitState.Late;
		}
		return HitState.Miss;
	}

	public void ShowHitState(HitState hitState, int score, int magnetismScore)
	{
		string text = hitState.ToString().ToUpper() + " " + score;
		if (magnetismScore > 0)
		{
			text += " +" + magnetismScore;
		}
		ShowStateLabel(text);
	}

	public void ShowMissState()
	{
		ShowStateLabel(HitState.Miss.ToString().ToUpper());
	}

	/// <summary>
	/// A copy of the button's sprite that follows the finger.
	/// </summary>
	public Transform CreateDraggableSprite()
	{
		GameObject draggable = new GameObject("DraggableSprite");
		draggable.layer = gameObject.layer;
		draggable.transform.parent = transform;
		draggable.transform.localPosition = Vector3.zero;
		draggable.transform.localScale = Vector3.one;

		UISprite draggableSprite = draggable.AddComponent<UISprite>();
		draggableSprite.atlas = Sprite.atlas;
		draggableSprite.spriteName = Sprite.spriteName;
		draggableSprite.width = Sprite.width;
		draggableSprite.height = Sprite.height;
		draggableSprite.depth = Sprite.depth + 1;

		return draggable.transform;
	}

	/// <summary>
	/// Rebuilds the slide path as a spline from the button through its slide points, in world space.
	/// </summary>
	public void UpdateSplineLine()
	{
		List<Vector3> points = new List<Vector3>();
		points.Add(transform.position);
		foreach (ButtonSlidePoint slidePoint in GetComponentsInChildren<ButtonSlidePoint>(true))
		{
			points.Add(slidePoint.transform.position);
		}

		int segments = (points.Count - 1) * (int)(1f / GameConstants.ButtonSlideLineSize);

		if (SlideVectorLine == null)
		{
			SlideVectorLine = new VectorLine("SlidePath", new Vector3[segments + 1], buttonMaterials.slidePathMaterial, Sprite.width);
			SlideVectorLine.vectorObject.layer = gameObject.layer;
		}
		else
		{
			SlideVectorLine.Resize(segments + 1);
		}
		SlideVectorLine.MakeSpline(points.ToArray(), segments);
		SlideVectorLine.Draw3D();
	}

	/// <summary>
	/// Adds a slide point after the named one; the points behind it move back to keep the order.
	/// </summary>
	public void AddSliderPoint(string afterPointName, Vector3 localPosition)
	{
		List<Transform> following = new List<Transform>();
		bool isAfter = false;
		foreach (Transform child in transform)
		{
			if (isAfter)
			{
				following.Add(child);
			}
			if (child.name == afterPointName)
			{
				isAfter = true;
			}
		}

		GameObject point = new GameObject("SlidePoint" + transform.childCount);
		point.transform.parent = transform;
		point.transform.localPosition = localPosition;
		point.AddComponent<ButtonSlidePoint>();

		foreach (Transform child in following)
		{
			child.parent = null;
			child.parent = transform;
		}

		UpdateSplineLine();
	}

	private void UpdateAppearance(TimeInfo timeInfo)
	{
		float appearTime = timeInfo.BeatToTime(GetStartTime());
		float fadedInTime = timeInfo.BeatToTime(GetStartTime() + GameConstants.ButtonFadeInTime);
		float hitTime = timeInfo.BeatToTime(this.time);

		Sprite.alpha = Mathf.Clamp01((timeInfo.CurrentTime - appearTime) / (fadedInTime - appearTime));

		// The ring closes from the start to the end diameter at the beat.
		float progress = Mathf.Clamp01((timeInfo.CurrentTime - appearTime) / (hitTime - appearTime));
		DrawHitIndicator(Mathf.Lerp(GameConstants.ButtonHitIndicatorSizeStart, GameConstants.ButtonHitIndicatorSizeEnd, progress));

		// The ghost runs the path from the beat to the end of the button's duration.
		if (buttonType == ButtonType.Slide)
		{
			float slideEndTime = timeInfo.BeatToTime(this.time + this.duration);
			float slideProgress = Mathf.Clamp01((timeInfo.CurrentTime - hitTime) / (slideEndTime - hitTime));
			slideGhost.transform.position = SlideVectorLine.GetPoint3D01(slideProgress);
		}
	}

	private void DrawHitIndicator(float diameter)
	{
		int segments = GameConstants.ButtonHitIndicatorSegments;
		Vector3[] points = new Vector3[segments + 1];
		for (int i = 0; i <= segments; i++)
		{
			double angle = i * 2.0 * Math.PI / segments;
			points[i] = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f) * (diameter / 2f);
		}
		HitIndicatorLine.points3 = points;
		HitIndicatorLine.Draw3D();
	}

	/// <summary>
	/// A floating label beside the button, e.g. "PERFECT 1000"; it stays when the button hides.
	/// </summary>
	private void ShowStateLabel(string text)
	{
		GameObject hitLabel = new GameObject("Hit label");
		hitLabel.layer = gameObject.layer;
		hitLabel.transform.parent = transform.parent;
		hitLabel.transform.localPosition = transform.localPosition;
		hitLabel.transform.localScale = Vector3.one;

		UILabel label = hitLabel.AddComponent<UILabel>();
		label.trueTypeFont = Resources.Load<Font>("Fonts/FredokaOne-Regular");
		label.fontSize = 28;
		label.width = 200;
		label.depth = Sprite.depth + 1;
		label.text = text;

		hitLabel.AddComponent<ScoreLabel>();

		GameObject.Destroy(hitLabel, 1.0f);
	}
}
