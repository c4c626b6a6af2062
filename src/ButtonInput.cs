/*
 * Abstract base for per-button input handlers. Subclasses are driven through OnButtonEntered,
 * OnButtonUpdate and OnButtonExited, use the timing helpers to judge touches against the button's
 * beat, and finish in HandleButtonHit or HandleButtonMiss. Both post a notification carrying
 * score, hit state and screen position. A flag cleared in OnButtonEntered lets only the first hit
 * or miss after each entry be reported. The Button and camera are looked up lazily and cached.
 */
using UnityEngine;
using System.Collections;

public abstract class ButtonInput : MonoBehaviour
{
	/// <summary>
	/// Notification names that ButtonFeedback subscribes to.
	/// </summary>
	public const string NotificationButtonTouched = "NotificationButtonTouched";
	public const string NotificationButtonHit = "NotificationButtonHit";
	public const string NotificationButtonMissed = "NotificationButtonMissed";
	
	/// <summary>
	/// Set once in Start from TapRegion; subclasses pass it on to choose particle effects.
	/// </summary>
	protected bool isMagnatized;
	
	private Button _button;
	protected Button Button {
		get {
			if (_button == null)
			{
				_button = gameObject.GetComponent<Button>();
			}
			return _button;
		}
	}
	
	private Camera _camera;
	protected Camera GUICamera {
		get {
			if (_camera == null)
			{
				// The camera comes from the button sprite's anchor camera, so it depends on a
				// Button component being present.
				_camera = Button.Sprite.anchorCamera;
			}
			return _camera;
		}
	}
	
	protected BoxCollider boxCollider;
	
	/// <summary>
	/// Signed seconds, positive when the touch came after the button's beat; set by StoreScoreTime
	/// and read for hit state and score.
	/// </summary>
	protected float distanceFromPerfectTime;
	
	/// <summary>
	/// Guards HandleButtonHit and HandleButtonMiss so that one entry produces one response.
	/// </summary>
	private bool isButtonResponseHandled;
	
	protected Vector3 TransformScreenPosition(Vector3 screenPosition)
	{
		Vector3 worldTouchPosition = GUICamera.ScreenToWorldPoint(screenPosition);
		return transform.InverseTransformPoint(worldTouchPosition);
	}
	
	protected void StoreScoreTime(TimeInfo timeInfo)
	{
		// Reads _button directly, so the Button property or Start must already have cached it.
		float buttonScoreTime = timeInfo.BeatToTime(_button.time);
		distanceFromPerfectTime = timeInfo.CurrentTime - buttonScoreTime;
	}
	
	public virtual void Start()
	{
		// Reading the properties forces the lazy lookups to run once here.
		_button = Button;
		_camera = GUICamera;
		boxCollider = GetComponent<BoxCollider>();

		isMagnatized = false;
		if(TapRegion.Instance != null) {
			isMagnatized = TapRegion.Instance.IsMagnetized(transform.position);
		}

	}
	
	protected ParticleSystem SpawnEmitter(ParticleSystem particleSystem, Transform parent)
	{
		ParticleSystem instanceEmitterFX = Instantiate(particleSystem) as ParticleSystem;
		instanceEmitterFX.transform.parent = parent;
		instanceEmitterFX.transform.localPosition = Vector3.zero;
		// The instance removes itself half a second after its particle duration ends.
		Destroy(instanceEmitterFX.gameObject, instanceEmitterFX.duration + 0.5f);
		return instanceEmitterFX;
	}
	
	protected void SendTouchNotification(string notification, TimeInfo timeInfo, Button.HitState hitState)
	{
		float tollerance = 0.4f;
		// With a tolerance of 0.4 s, being 0.1 s off gives 1 - 0.25 = 0.75 of ScoreButton,
		// truncated to an int; at 0.4 s off the score reaches zero.
		float normalizedHitPercent = 1 - Mathf.Abs(distanceFromPerfectTime) / tollerance;
		int scoreFromTime = (int)(GameConstants.ScoreButton * normalizedHitPercent);
		
		Vector3 buttonSpritePosition = InputUtils.WorldToTransformedViewport(GUICamera, _button.transform.position);
		
		Hashtable notificationData = new Hashtable();
		notificationData.Add("button", _button);
		notificationData.Add("timeInfo", timeInfo);
		notificationData.Add("scoreValue", scoreFromTime);
		notificationData.Add("hitState", (int)hitState);
		notificationData.Add("screenPosition", buttonSpritePosition);
		NotificationCenter.PostNotification(notification, this, notificationData);
	}
	
	protected void HandleButtonHit(TimeInfo timeInfo)
	{
		if (isButtonResponseHandled) return;
		isButtonResponseHandled = true;
		// Disabling the collider stops further touches from landing on this button.
		Button.collider.enabled = false;

		Button.HitState hitState = _button.GetHitState(distanceFromPerfectTime);

		SendTouchNotification(NotificationButtonHit, timeInfo, hitState);
	}
	
	protected void HandleButtonMiss(TimeInfo timeInfo)
	{
		if (isButtonResponseHandled) return;
		isButtonResponseHandled = true;
		Button.collider.enabled = false;
		if (_button != null)
		{
			_button.ShowMissState();
		}
		ParticleSystem missEmitterFX = SpawnEmitter(ButtonParticles.Instance.missEmitter, transform);
		// Setting parent keeps the world position, so the emitter starts at the button but then
		// follows the GUI camera instead of the button.
		missEmitterFX.transform.parent = GUICamera.transform;
		SendTouchNotification(NotificationButtonMissed, timeInfo, global::Button.HitState.Miss);
	}
	
	public virtual void OnButtonEntered(TimeInfo timeInfo)
	{
		isButtonResponseHandled = false;
	}
	
	public virtual void OnButtonUpdate(TimeInfo timeInfo)
	{
		
	}
	
	public virtual void OnButtonExited(TimeInfo timeInfo)
	{
		
	}
	
	protected bool IsInsideTapWindow(TimeInfo timeInfo)
	{
		float buttonScoreTime = timeInfo.BeatToTime(_button.time);
		float timeDiff = Mathf.Abs(timeInfo.CurrentTime - buttonScoreTime);
		float TAP_WINDOW = GameConstants.ButtonHitWindowBad;
		// The window is symmetric around the beat time and includes its edge.
		if (timeDiff <= TAP_WINDOW)
		{
			return true;
		}
		return false;
	}
	
	protected bool IsLate(TimeInfo timeInfo)
	{
		float buttonScoreTime = timeInfo.BeatToTime(_button.time);
		float timeDiff = timeInfo.CurrentTime - buttonScoreTime;
		
		float TAP_WINDOW = GameConstants.ButtonHitWindowBad;
		// Only true once the window has fully passed; an early touch is not late.
		if (timeDiff > TAP_WINDOW)
		{
			return true;
		}
		return false;
	}
	
	public bool IsTouched {
		get {
			// A button counts as touched when any tracked touch's hit collider is this button's
			// box collider.
			foreach (TouchInformation touchInfo in Singleton<InputTracker>.Instance.Touches) {
				if (touchInfo.hitCollider == boxCollider)
					return true;
			}
			return false;
		}
	}
	
}
