using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Turns each touch-down or mouse press into a Tap move. After moveProcessQueueTime it is posted as
/// OnMoveFinished, unless it was removed first.
/// </summary>
public class FreestyleInputController : MonoBehaviour
{
  #region Private Members

  /// <summary>
  /// Source of move ids. It is never reset, so ids stay unique for the component's lifetime.
  /// </summary>
  private int moveCount = 0;

  #endregion

  #region Public Members

  public TapRegion tapRegion;
  /// <summary>
  /// Pause and resume toggle only runFreestyle, and only inside a freestyle phase. Resuming outside
  /// a phase therefore cannot start freestyle.
  /// </summary>
  private bool runFreestyle = false;
  private bool isInFreestyleMode = false;

  // Increasing the time will add more latency to the moves;
  // decreasing it will increase the chance of double moves 
  public float moveProcessQueueTime = 0.1f;
  public float multiTapThreshold = 0.05f; // max difference in time of multiple tap moves

  // how far should the touch travel for a swipe?
  public float slideDistanceThreshold = 0.1f;

  // if the distance of swipe is greater than this then treat this as spin gesture
  public float swipeDistanceLimit = 0.9f;

  // how many seconds should it take at most for a swipe motion?
  public float swipeTimeLimit = 0.2f;

  // after which time we can start accepting move1 again which was already recognized and removal of later assumption move2
  public float holdThreshold = 0.3f;    //how fast this control is

  private List<int> touchList = new List<int>();
  private List<int> lastTouchList = new List<int>();
  private Dictionary<int, Vector2> lastKnownTouchPosition = new Dictionary<int, Vector2>();
  private Move currentActiveMove0 = new Move();
  private Move currentActiveMove1 = new Move();
  private List<Move> queuedMoves = new List<Move>();

  #endregion

  #region MonoBehaviour

  /// <summary>
  /// Called when the script instance is being loaded.
  /// </summary>
  void Start()
  {
    NotificationCenter.AddObserver("NotificationPhaseStartedFreestyle", FreestyleStarted);
    NotificationCenter.AddObserver("NotificationPhaseFinishedFreestyle", FreestyleFinished);
  }

  private void OnDestroy()
  {
    NotificationCenter.RemoveObserver(this);
  }

  #endregion

  #region Helpers

  /// <summary>
  /// Called when the phase starts and freestyle is enabled.
  /// </summary>
  /// <param name="notification">The notification data.</param>
  private void FreestyleStarted(Notification notification)
  {
    runFreestyle = true;
    isInFreestyleMode = true;
  }

  /// <summary>
  /// Called when the phase ends and freestyle is disabled.
  /// </summary>
  /// <param name="notification">The notification data.</param>
  private void FreestyleFinished(Notification notification)
  {
    runFreestyle = false;
    isInFreestyleMode = false;
    // Pending moves are dropped at phase end so none are posted afterwards. Pausing keeps them,
    // and any that came due fire on the first frame after resuming.
    queuedMoves.Clear();
  }

  public void FreestylePause()
  {
    if (isInFreestyleMode)
    {
      runFreestyle = false;
    }
  }

  public void FreestyleResume()
  {
    if (isInFreestyleMode)
    {
      runFreestyle = true;
    }
  }

  public void RemoveMoveWithId(int moveId)
  {
    // If no move has this id, Find returns null and Remove does nothing.
    Move move = queuedMoves.Find(x => x.moveId == moveId);
    queuedMoves.Remove(move);
  }

  #endregion

  #region iOS/Android Input Methods

  // in Unity3D iOS, touches remain registered for 1 frame after touch has ended
  #region Ios input swipe

  /// <summary>
  /// Returns true on frame where finger has just touched screen
  /// </summary>
  /// <param name="fingerId">The finger id.</param>
  /// <returns></returns>
  private bool GetTouchDown(int fingerId)
  {
    // Down and Up compare this frame's fingers with last frame's, so both depend on PreUpdate
    // running exactly once per frame first.
    return touchList.Contains(fingerId) && !lastTouchList.Contains(fingerId);
  }

  /// <summary>
  /// Returns true for each frame where finger is touching screen
  /// </summary>
  /// <param name="fingerId">The finger id.</param>
  /// <returns></returns>
  private bool GetTouch(int fingerId)
  {
    return (touchList.Contains((fingerId)));
  }

  /// <summary>
  /// Returns true on frame where finger has just left screen
  /// </summary>
  /// <param name="fingerId">The finger id.</param>
  /// <returns></returns>
  private bool GetTouchUp(int fingerId)
  {
    return !touchList.Contains(fingerId) && lastTouchList.Contains(fingerId);
  }

  /// <summary>
  /// Returns touch data for given finger. 
  /// WARNING: Not Thread Safe - only call from main thread
  /// </summary>
  /// <param name="fingerId">The finger id.</param>
  /// <returns>Touch struct for given finger.</returns>
  private Touch GetTouchForFingerId(int fingerId)
  {
    Touch[] touches = Input.touches;
    foreach (Touch touch in touches)
    {
      if (touch.fingerId == fingerId)
      {
        return touch;
      }
    }
    // A finger missing from Input.touches yields a default Touch at position zero.
    return new Touch();
  }

  /// <summary>
  /// This has to be called before Update() so that last frame touch data is available
  /// </summary>
  private void PreUpdate()
  {
    // Store last frame touches
    lastTouchList.Clear();
    // While freestyle is not running these lists are not refreshed. The first frame after resuming
    // compares against the fingers seen before the pause.
    lastTouchList.AddRange(touchList);

    // Store this frame touches
    touchList.Clear();
    Touch[] touches = Input.touches;
    foreach (Touch touch in touches)
    {
      touchList.Add(touch.fingerId);

      // Store last know good touch position in case next frame resets this value to 0
      if (lastKnownTouchPosition.ContainsKey(touch.fingerId))
      {
        lastKnownTouchPosition[touch.fingerId] = touch.position;
      }
      else
      {
        lastKnownTouchPosition.Add(touch.fingerId, touch.position);
      }
    }
  }

  #endregion

  #endregion

  /// <summary>
  /// Called every frame.
  /// </summary>
  private void Update()
  {
    if (!RunFreestyle() || Utilities.IsDanceEditor)
    {
      return;
    }

    // Multitouch code for mobile port in Unity3D iOS.
    if (Application.platform == RuntimePlatform.IPhonePlayer ||
        Application.platform == RuntimePlatform.Android)
    {
      PreUpdate();

      // Only fingers 0 and 1 are tracked. Each touch-down is a complete tap that starts and ends
      // at the same position in the same frame.
      if (GetTouchDown(0))
      {
        Touch touch = GetTouchForFingerId(0);
        currentActiveMove0 = new Move();
        StartMove(currentActiveMove0, new Vector3(touch.position.x, touch.position.y, 0));
        EndMove(currentActiveMove0, new Vector3(touch.position.x, touch.position.y, 0));
      }

      if (GetTouchDown(1))
      {
        Touch touch = GetTouchForFingerId(1);
        currentActiveMove1 = new Move();
        StartMove(currentActiveMove1, new Vector3(touch.position.x, touch.position.y, 0));
        EndMove(currentActiveMove1, new Vector3(touch.position.x, touch.position.y, 0));
      }
    }
    //Single touch code for PC.
    else
    {
      // Player started touching
      if (Input.GetMouseButtonDown(0))
      {
        currentActiveMove0 = new Move();
        StartMove(currentActiveMove0, new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

        EndMove(currentActiveMove0, Input.mousePosition);
        // The move is already queued, so clearing this reference does not cancel it.
        currentActiveMove0 = null;
      }
    }

    ProcessMoves();
  }

  /// <summary>
  /// Spawns a particle emitter from a given prefab.
  /// </summary>
  /// <param name="particleSystem">The particle system.</param>
  /// <param name="parent">The parent.</param>
  /// <returns>A particle emitter object.</returns>
  protected ParticleSystem SpawnEmitter(ParticleSystem particleSystem, Transform parent)
  {
    ParticleSystem emitter = Instantiate(particleSystem) as ParticleSystem;
    emitter.transform.parent = parent;
    emitter.transform.localPosition = Vector3.zero;
    return emitter;
  }

  /// <summary>
  /// Called when freestyle move starts.
  /// </summary>
  /// <param name="move">The move that was recognized.</param>
  /// <param name="screenPosition">The screen position.</param>
  private void StartMove(Move move, Vector3 screenPosition)
  {
    // Regions are looked up in transformed viewport space, while the particle below uses the raw
    // screen position.
    Vector2 touchPosition = InputUtils.ScreenToTransformedViewport(Camera.main, screenPosition);
    var tapRegionPolygon = tapRegion.GetRegionContainingPosition(touchPosition);
    
    // A touch outside every region gets no particle, sound, id or start data.
    if (tapRegionPolygon == null)
    {
      return;
    }
    
    // Check if we are within the magnetism region
    var isInMagnetismRegion = false;
    if (TapRegion.Instance != null)
    {
      isInMagnetismRegion = TapRegion.Instance.IsMagnetized(touchPosition);
    }

    ParticleSystem particleForButton = ButtonParticles.Instance.GetParticleSystemForButton(Button.ButtonType.Tap, isInMagnetismRegion, 1);
    ParticleSystem buttonParticle = SpawnEmitter(particleForButton, transform);
    buttonParticle.transform.position = Singleton<InputTracker>.Instance.GUICamera.ScreenToWorldPoint(screenPosition);

    AudioController.Play("goodButtonPress");
    tapRegion.TapRegionTapHit(tapRegionPolygon);

    // The id is set before the move is queued, so RemoveMoveWithId can cancel it while it is
    // pending.
    move.moveId = moveCount++;
    move.timeInfo = Dance.ActiveDance.TimeInfo;

    move.startTime = Time.time;
    move.startPosition = touchPosition;
    move.startRegion = tapRegionPolygon.tapRegionType;
    move.movePath.Add(move.startRegion);
  }

  /// <summary>
  /// Called when freestyle move ends.
  /// </summary>
  /// <param name="move">The move that was completed.</param>
  /// <param name="releasePosition">The release position.</param>
  private void EndMove(Move move, Vector3 releasePosition)
  {
    // A touch outside every region started no move (StartMove gave it no dance time), so none is
    // queued.
    if (move.timeInfo == null)
    {
      return;
    }

    move.moveType = MoveType.Tap;
    move.releaseTime = Time.time;
    move.releasePosition = InputUtils.ScreenToTransformedViewport(Camera.main, releasePosition);
    // For example, a tap at 5.00 s is posted on the first frame where Time.time reaches 5.10 s.
    move.processTime = Time.time + moveProcessQueueTime; // Extra latency is added to get good distinction between 2 moves

    queuedMoves.Add(move);
  }

  /// <summary>
  /// Called at the end of the update function to process moves once they have been queued.
  /// </summary>
  private void ProcessMoves()
  {
    // Due moves are collected first and removed afterwards, because removing from a List while it
    // is being enumerated throws. A processTime of -1 marks a move as already posted.
    List<Move> movesWithTimeOver = new List<Move>();
    foreach (Move queuedMove in queuedMoves)
    {
      if (queuedMove.processTime > 0.0f && queuedMove.processTime <= Time.time)
      {
        OnMoveRecognized(queuedMove);
        queuedMove.processTime = -1.0f;
        movesWithTimeOver.Add(queuedMove);
      }
    }

    foreach (Move move in movesWithTimeOver)
    {
      queuedMoves.Remove(move);
    }
  }

  /// <summary>
  /// Posts a notification that a move was recognized.
  /// </summary>
  /// <param name="recognizedMove">The recognized move.</param>
  private void OnMoveRecognized(Move recognizedMove)
  {
    Hashtable notificationData = new Hashtable();
    notificationData.Add("move", recognizedMove);

    NotificationCenter.PostNotification("OnMoveFinished", this, notificationData);
  }

  /// <summary>
  /// Determines whether this instance [can run freestyle].
  /// Game must be in correct state.
  /// </summary>
  /// <returns>
  ///   <c>true</c> if this instance [can run freestyle]; otherwise, <c>false</c>.
  /// </returns>
  private bool RunFreestyle()
  {
    // In the dance editor this always reports true, ignoring pause and phase state.
    if (Utilities.IsDanceEditor)
    {
      return true;
    }
    return runFreestyle;
  }
}
