/*
 * Base behaviour for a UI screen built on a UIPanel. Awake spawns configured prefabs and resources
 * as children, gathers child InteractableElements into a tab-ordered list and schedules default
 * focus. Each LateUpdate, unless a transition is running, confirm and cancel keys fire OnClick on
 * elements, and arrows, Tab or the analog stick move focus through the list with wraparound.
 * Element events reach InteractableElement_OnEvent and are re-sent as messages named from the
 * element. TransitionToViewController activates a target screen, animates both screens' Transition
 * components together or in sequence, and locks input on both until a frame after the animation,
 * when this screen is deactivated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace FENRIREX
{
    public class ViewController : MonoBehaviour
    {
        /// <summary>
        /// Compared against the squared stick length, so 0.2 corresponds to a deflection of about
        /// 0.447; anything below this resets the repeat timer.
        /// </summary>
        private const float stickDeadzone = 0.2f;
        /// <summary>
        /// A single axis must reach ±0.8 for a direction to register; deflections between the
        /// deadzone and this leave the state Neutral without starting the timer.
        /// </summary>
        private const float stickTriggerDistance = 0.8f;
        /// <summary>
        /// Seconds before a held stick reports its direction again; returning inside the deadzone
        /// zeroes the timer, so the next push fires at once.
        /// </summary>
        private const float stickCheckTimer = 0.35f;
        private UIPanel panel;
        /// <summary>
        /// Set at the end of Awake; PerformTransition waits on the target's flag so the target has
        /// gathered its elements before animation starts.
        /// </summary>
        protected bool viewIsLoaded = false;
        /// <summary>
        /// Set on both controllers by TransitionToViewController and cleared by DelayedDisable;
        /// while true, LateUpdate skips input and InteractableElement_OnEvent drops events.
        /// </summary>
        private bool isTransitioning = false;
        protected InteractableElement currentlySelectedElement;

        /// <summary>
        /// Rebuilt by UpdateInteractableElements, sorted ascending by tabIndex with -1 entries
        /// removed; up/down navigation walks this order.
        /// </summary>
        protected List<InteractableElement> interactableElements = new List<InteractableElement>();

        /// <summary>
        /// Checked only by InteractableElement_OnEvent; keyboard and stick handling is gated by
        /// isTransitioning instead.
        /// </summary>
        public bool allowsUserInteraction = true;

        protected enum StickState { Neutral, Up, Down, Left, Right, }
        /// <summary>
        /// Recomputed every frame by UpdateStickState and non-Neutral only on the frame a direction
        /// first triggers or repeats, so it acts as a one-frame pulse.
        /// </summary>
        protected StickState stickState = StickState.Neutral;
        private float stickTimer = 0f;

        /// <summary>
        /// Focused 0.1 s after Awake and again when a transition into this controller completes.
        /// </summary>
        public InteractableElement defaultFocus;
        /// <summary>
        /// Gets OnClick when confirm is pressed with nothing focused, or when the focused element's
        /// onClickBehaviour is ActionElement.
        /// </summary>
        public InteractableElement actionElement;
        /// <summary>
        /// Gets OnClick on Escape or joystick button 1, whatever is focused.
        /// </summary>
        public InteractableElement cancelElement;

        /// <summary>
        /// Played at the main camera's position when focus moves through the setter or through
        /// arrow/stick navigation; SelectDefault plays nothing.
        /// </summary>
        public AudioClip nextElementClip;

        public UIPanel Panel
        {
            get
            {
                // Filled on first access if Awake has not already cached it.
                if (panel == null)
                {
                    panel = GetComponent<UIPanel>();
                }

                return panel;
            }
        }

        protected bool IsTransitioning
        {
            get { return isTransitioning; }
        }

        public InteractableElement CurrentlySelectedElement
        {
            get { return currentlySelectedElement; }
            // Clears focus on the old element, focuses the new one, and plays the clip even when
            // the value is null or unchanged; this class's own code writes the field directly
            // instead of using this setter.
            set
            {
                if (currentlySelectedElement != null)
                {
                    currentlySelectedElement.LoseFocus();
                }

                currentlySelectedElement = value;

                if (currentlySelectedElement != null)
                {
                    currentlySelectedElement.SetFocus();
                }

                if (nextElementClip != null)
                {
                    AudioSource.PlayClipAtPoint(nextElementClip, Camera.main.transform.position);
                }
            }
        }

        /// <summary>
        /// Assigned at the end of Awake from the first Camera found on this object or one of its
        /// parents.
        /// </summary>
        public Camera GUICamera { get; private set; }

        #region Editor-exposed variables

        public GameObject[] prefabsToInstantiateUponAwake;
        public string[] resourcesToInstantiateUponAwake;

        #endregion

        #region Virtual functions

        /// <summary>
        /// Children are instantiated before UpdateInteractableElements runs, so
        /// InteractableElements on spawned prefabs and resources join the navigation list.
        /// </summary>
        public virtual void Awake()
        {
            if (prefabsToInstantiateUponAwake != null)
            {
                foreach (GameObject go in prefabsToInstantiateUponAwake)
                {
                    GameObject instance = Instantiate(go) as GameObject;
                    // Overwrites Unity's "(Clone)" suffix so FindChildWithName can locate the copy
                    // by its prefab name.
                    instance.name = go.name;
                    // Reparenting preserves world scale, so local scale is forced back to one
                    // afterwards.
                    instance.transform.parent = transform;
                    instance.transform.localScale = Vector3.one;
                }
            }

            if (resourcesToInstantiateUponAwake != null)
            {
                foreach (string name in resourcesToInstantiateUponAwake)
                {
                    // Loads by path relative to a Resources folder.
                    UnityEngine.Object go = Resources.Load(name);
                    GameObject instance = Instantiate(go) as GameObject;
                    instance.name = go.name;
                    instance.transform.parent = transform;
                    instance.transform.localScale = Vector3.one;
                }
            }

            // A missing UIPanel logs an error and pauses the editor via Debug.Break, but Awake
            // still runs to the end.
            panel = GetComponent<UIPanel>();
            if (panel == null)
            {
                LogError("ViewController " + gameObject.name + " assigned to non-UIPanel object!");
                Debug.Break();
            }

            UpdateInteractableElements();

            viewIsLoaded = true;

            // Invoked by method name, so renaming SelectDefault would silently stop default focus.
            Invoke("SelectDefault", 0.1f);

            this.GUICamera = GetGUICamera(transform);
        }

        public virtual void OnDestroy()
        {

        }

        #endregion

        #region Handle Interactable Items

        /// <summary>
        /// Example: tabIndex values 2, 0, -1, 2 sort to -1, 0, 2, 2; removing -1 leaves 0, 2, 2,
        /// and the second 2 is warned about but kept in the list.
        /// </summary>
        protected void UpdateInteractableElements()
        {
            interactableElements.Clear();
            InteractableElement[] elements = transform.GetComponentsInChildren<InteractableElement>();
            interactableElements.AddRange(elements);
            // List.Sort is unstable, so elements sharing a tabIndex have no guaranteed relative
            // order.
            interactableElements.Sort((p1, p2) => p1.tabIndex.CompareTo(p2.tabIndex));
            interactableElements.RemoveAll(x => x.tabIndex == -1);

            if (interactableElements.Count > 0)
            {
                // Because the list is sorted, equal indices sit next to each other, so comparing
                // each element with the last distinct index seen finds every duplicate.
                int currentIndex = interactableElements[0].tabIndex;
                string currentName = interactableElements[0].gameObject.name;

                for (int i = 1; i < interactableElements.Count; i++)
                {
                    InteractableElement interactableElement = interactableElements[i];

                    if (interactableElement.tabIndex == currentIndex)
                    {
                        LogWarning("Element '" + interactableElement.gameObject.name + "' has a duplicate tab index with element '" + currentName + "'");
                    }
                    else
                    {
                        currentIndex = interactableElement.tabIndex;
                        currentName = interactableElement.gameObject.name;
                    }
                }
            }
        }

        #endregion

        #region Input/navigation

        /// <summary>
        /// Runs after every Update this frame, so input sees state that other scripts changed
        /// during Update.
        /// </summary>
        private void LateUpdate()
        {
            if (!isTransitioning)
            {
                HandleInput();
            }
        }

        private void HandleInput()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.JoystickButton0))
            {
                if (currentlySelectedElement != null)
                {
                    // Self sends OnClick to the focused element; Nothing swallows the confirm
                    // press.
                    switch (currentlySelectedElement.onClickBehaviour)
                    {
                        case InteractableElement.OnClickBehaviour.Nothing:
                            break;
                        case InteractableElement.OnClickBehaviour.ActionElement:
                            actionElement.SendMessage("OnClick");
                            break;
                        case InteractableElement.OnClickBehaviour.Self:
                            currentlySelectedElement.SendMessage("OnClick");
                            break;
                        default:
                            break;
                    }
                }
                else if (actionElement != null)
                {
                    // With nothing focused, confirm falls back to actionElement.
                    actionElement.SendMessage("OnClick");
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
            {
                if (cancelElement != null)
                {
                    cancelElement.SendMessage("OnClick");
                }
            }

            // Stick state is refreshed before selection handling so a push made this frame moves
            // focus this frame.
            UpdateStickState();
            HandleSelectionInput();
        }

        // This function is responsible for updating and changing the value of currentlySelectedElement (User-generated input)
        private void HandleSelectionInput()
        {
            if (interactableElements == null)
            {
                return;
            }

            if (interactableElements.Count == 0)
            {
                return;
            }

            // With nothing focused, Up picks the last element but only if it is TabOnly; if the
            // focused element is not TabOnly, up and down leave focus where it is.
            if (IsUpPressed())
            {
                if (currentlySelectedElement == null)
                {
                    InteractableElement lastElement = interactableElements[interactableElements.Count - 1];
                    if (lastElement.interactionType == InteractableElement.InteractionType.TabOnly)
                    {
                        // The field is set directly and focused by hand, since there is no
                        // previous element to clear.
                        currentlySelectedElement = lastElement;
                        currentlySelectedElement.SetFocus();

                        if (nextElementClip != null)
                        {
                            AudioSource.PlayClipAtPoint(nextElementClip, Camera.main.transform.position);
                        }
                    }
                }
                else if (currentlySelectedElement.interactionType == InteractableElement.InteractionType.TabOnly)
                {
                    currentlySelectedElement.LoseFocus();
                    // Wraps from the first element to the last; the new element may be
                    // non-TabOnly, after which up/down no longer move focus.
                    currentlySelectedElement = GetPreviousElement();
                    currentlySelectedElement.SetFocus();

                    if (nextElementClip != null)
                    {
                        AudioSource.PlayClipAtPoint(nextElementClip, Camera.main.transform.position);
                    }
                }
            }

            // Tab counts as down; up and down can both fire in one frame and are applied in that
            // order.
            if (IsDownPressed())
            {
                if (currentlySelectedElement == null)
                {
                    // Mirrors the up case: first element, only if TabOnly.
                    InteractableElement firstElement = interactableElements[0];
                    if (firstElement.interactionType == InteractableElement.InteractionType.TabOnly)
                    {
                        currentlySelectedElement = firstElement;
                        currentlySelectedElement.SetFocus();

                        if (nextElementClip != null)
                        {
                            AudioSource.PlayClipAtPoint(nextElementClip, Camera.main.transform.position);
                        }
                    }
                }
                else if (currentlySelectedElement.interactionType == InteractableElement.InteractionType.TabOnly)
                {
                    currentlySelectedElement.LoseFocus();
                    currentlySelectedElement = GetNextElement();
                    currentlySelectedElement.SetFocus();

                    if (nextElementClip != null)
                    {
                        AudioSource.PlayClipAtPoint(nextElementClip, Camera.main.transform.position);
                    }
                }
            }
        }

        /// <summary>
        /// Example: stick at (0, 0.9) has squared length 0.81, so with the timer at 0 it reports Up
        /// and arms 0.35 s; later frames report Neutral until the timer runs out, then Up again. At
        /// (0.5, 0.5) neither axis reaches 0.8, so the state stays Neutral and the timer stays 0.
        /// </summary>
        private void UpdateStickState()
        {
            Vector2 move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

            stickState = StickState.Neutral;
            if (move.sqrMagnitude < stickDeadzone)
            {
                stickTimer = 0f;
            }
            else
            {
                // The timer is clamped to 0 below, so this tests for an expired timer.
                if (stickTimer <= float.Epsilon)
                {
                    // Vertical is tested first, so a diagonal such as (0.85, 0.85) reports Up.
                    if (move.y >= stickTriggerDistance)
                        stickState = StickState.Up;
                    else if (move.y <= -stickTriggerDistance)
                        stickState = StickState.Down;
                    else if (move.x >= stickTriggerDistance)
                        stickState = StickState.Right;
                    else if (move.x <= -stickTriggerDistance)
                        stickState = StickState.Left;

                    if (stickState != StickState.Neutral)
                        stickTimer = stickCheckTimer;
                }
            }

            // The decrement also applies on the frame the timer is armed, so this frame's delta
            // time counts toward the 0.35 s.
            stickTimer -= Time.deltaTime;
            if (stickTimer < 0f)
                stickTimer = 0f;
        }

        private bool IsUpPressed()
        {
            return Input.GetKeyDown(KeyCode.UpArrow) || stickState == StickState.Up;
        }

        private bool IsDownPressed()
        {
            return Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.Tab) || stickState == StickState.Down;
        }

        private bool IsLeftPressed()
        {
            return Input.GetKeyDown(KeyCode.LeftArrow) || stickState == StickState.Left;
        }

        private bool IsRightPressed()
        {
            return Input.GetKeyDown(KeyCode.RightArrow) || stickState == StickState.Right;
        }

        private InteractableElement GetPreviousElement()
        {
            // If the current element is missing from the list, IndexOf gives -1, so previous
            // becomes -2 and wraps to the last element.
            int currentIndex = interactableElements.IndexOf(currentlySelectedElement);
            int previousIndex = currentIndex - 1;

            if (previousIndex < 0)
            {
                previousIndex = interactableElements.Count - 1;
            }

            return interactableElements[previousIndex];
        }

        private InteractableElement GetNextElement()
        {
            // A missing current element gives -1 here, so the next element is the first.
            int currentIndex = interactableElements.IndexOf(currentlySelectedElement);
            int nextIndex = currentIndex + 1;

            if (nextIndex >= interactableElements.Count)
            {
                nextIndex = 0;
            }
            return interactableElements[nextIndex];
        }

        #endregion

        #region Util

        //Recursive function to identify the first camera in the parent chain.
        private Camera GetGUICamera(Transform transform)
        {
            // transform.camera is the legacy shortcut to the Camera component; the search climbs
            // parents and returns null at the root if none has one.
            if (transform == null) { return null; }
            if (transform.camera == null)
            {
                return GetGUICamera(transform.parent);
            }

            return transform.camera;
        }

        public GameObject FindChildWithName(string childName)
        {
            return FindChildWithName(transform, childName);
        }

        public T FindChildWithName<T>(string childName) where T : UnityEngine.Component
        {
            return FindChildWithName<T>(transform, childName);
        }

        /// <summary>
        /// Depth-first over children only, never the starting transform; each child is tested
        /// before its descendants, and the first match in sibling order wins.
        /// </summary>
        GameObject FindChildWithName(Transform parent, string childName)
        {
            if (parent == null)
            {
                return null;
            }

            foreach (Transform child in parent)
            {
                if (child.name == childName)
                {
                    return child.gameObject;
                }
                else
                {
                    GameObject foundChild = FindChildWithName(child, childName);
                    if (foundChild != null)
                    {
                        return foundChild;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// A child whose name matches but lacks a T is not searched into; the search moves on to
        /// its siblings.
        /// </summary>
        internal static T FindChildWithName<T>(Transform parent, string childName) where T : UnityEngine.Component
        {
            if (parent == null)
            {
                return null;
            }

            foreach (Transform child in parent)
            {
                if (child.name == childName)
                {
                    T t = child.GetComponent<T>();
                    if (t != null)
                    {
                        return child.GetComponent<T>();
                    }
                }
                else
                {
                    T t = FindChildWithName<T>(child, childName);
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The popups' eased 0.3 s fade of this screen's panel; a finished fade-out deactivates it.
        /// </summary>
        protected IEnumerator FadePanelRoutine(float from, float to)
        {
            float fadeTime = 0f;
            float duration = 0.3f;

            // Reads the component fresh into a local that shadows the cached field.
            UIPanel panel = GetComponent<UIPanel>();
            panel.alpha = from;

            while (fadeTime < duration)
            {
                fadeTime += Time.deltaTime;
                float progress = fadeTime / duration;
                // Squaring eases in: at 0.15 s progress is 0.25, so alpha has moved a quarter of
                // the way; the last step can overshoot 1, but Lerp clamps and the value is set
                // exactly afterwards.
                progress *= progress;
                panel.alpha = Mathf.Lerp(from, to, progress);
                yield return 0;
            }

            panel.alpha = to;

            if (to <= 0)
            {
                // Deactivating the object also stops coroutines running on this behaviour.
                gameObject.SetActive(false);
            }
        }

        #endregion

        #region selection

        protected void ResetSelection()
        {
            // Clears focus without the setter, so no sound plays; every listed element is told to
            // lose focus.
            currentlySelectedElement = null;
            interactableElements.ForEach(x => x.LoseFocus());
        }

        /// <summary>
        /// Does not clear a previously focused element before focusing defaultFocus.
        /// </summary>
        protected void SelectDefault()
        {
            if (defaultFocus != null)
            {
                currentlySelectedElement = defaultFocus;
                currentlySelectedElement.SetFocus();
            }
        }

        #endregion

        #region handle events

        // This function takes the response from an InteractableElement and sends back message to the ViewController object
        // So that we can handle the response in a more centralized manner.
        // element is the element the event occurred on
        // Event name is the custom string from the element (ex: fired or canceled)
        // this code will call functions of the format [customString]_[EventName]
        public void InteractableElement_OnEvent(InteractableElement element, string eventName)
        {
            if (!allowsUserInteraction)
            {
                return;
            }

            if (element == null)
            {
                return;
            }

            // This checks the GameObject name, while the message name below comes from
            // elementIdentifier.
            if (String.IsNullOrEmpty(element.name))
            {
                return;
            }

            if (isTransitioning)
            {
                return;
            }

            // Example: identifier "Play" and event "Fired" send Play_Fired with the element as
            // argument to every script on this GameObject; a missing receiver is ignored.
            string functionName = element.elementIdentifier + "_" + eventName;
            SendMessage(functionName, element, SendMessageOptions.DontRequireReceiver);
        }
        #endregion


        /// <summary>
        /// Simultaneous order is WillTransitionOut, target WillTransitionIn, animation,
        /// DidTransitionOut; Sequential runs the out phase and DidTransitionOut before the target's
        /// WillTransitionIn. The target's DidTransitionIn comes one frame after everything.
        /// </summary>
        protected virtual void WillTransitionIn()
        {

        }

        protected virtual void DidTransitionIn()
        {

        }

        protected virtual void WillTransitionOut()
        {

        }

        protected virtual void DidTransitionOut()
        {

        }

        #region View Controller Transitions

        /// <summary>
        /// Returns null when refused; otherwise callers can yield on the Coroutine, which finishes
        /// one frame before the flags are cleared. Unanimated passes empty lists, giving zero
        /// duration while still running hooks, activation and deactivation.
        /// </summary>
        public Coroutine TransitionToViewController(ViewController targetViewController, bool animated = true)
        {
            if (targetViewController == null)
            {
                LogError("Attempting to transition to null viewcontroller!");
                return null;
            }

            if (isTransitioning || targetViewController.isTransitioning)
            {
                LogError("Attemption to transition while already transitioning!");
                return null;
            }

            // Both flags are set before the coroutine starts, so a second call in the same frame
            // is refused.
            isTransitioning = true;
            targetViewController.isTransitioning = true;

            allowsUserInteraction = false;
            targetViewController.allowsUserInteraction = false;

            if (animated)
            {
                return StartCoroutine(PerformTransition(targetViewController));
            }
            else
            {
                return StartCoroutine(PerformTransition(targetViewController, new List<Transition>(), new List<Transition>()));
            }
        }

        // Handles the transitioning of two view controllers
        private IEnumerator PerformTransition(ViewController targetViewController)
        {
            // Out transitions come from this controller's components and in transitions from the
            // target's.
            List<Transition> outTransitions = GetTransitions(Transition.TransitionType.Out);
            List<Transition> inTransitions = targetViewController.GetTransitions(Transition.TransitionType.In);
            yield return StartCoroutine(PerformTransition(targetViewController, outTransitions, inTransitions));
        }

        private IEnumerator PerformTransition(ViewController targetViewController, List<Transition> outTransitions, List<Transition> inTransitions)
        {
            // Activation runs the target's Awake the first time, which sets viewIsLoaded; the loop
            // covers targets that are not yet loaded.
            targetViewController.gameObject.SetActive(true);

            while (!targetViewController.viewIsLoaded)
            {
                yield return 0;
            }

            float longestDurationOut = 0f;
            float longestDurationIn = 0f;
            // One Sequential transition on either side makes the whole transition sequential.
            Transition.TransitionStyle style = Transition.TransitionStyle.Simultaneous;
            foreach (Transition t in outTransitions)
            {
                if (t.idealDuration > longestDurationOut)
                {
                    longestDurationOut = t.idealDuration;
                }

                if (t.transitionStyle == Transition.TransitionStyle.Sequential)
                {
                    style = Transition.TransitionStyle.Sequential;
                }
            }

            foreach (Transition t in inTransitions)
            {
                if (t.idealDuration > longestDurationIn)
                {
                    longestDurationIn = t.idealDuration;
                }

                if (t.transitionStyle == Transition.TransitionStyle.Sequential)
                {
                    style = Transition.TransitionStyle.Sequential;
                }
            }

            // Example: out 0.5 s and in 0.8 s give one 0.8 s phase when Simultaneous, or 0.5 s
            // then 0.8 s when Sequential.
            float duration = longestDurationOut;
            if (style == Transition.TransitionStyle.Simultaneous)
            {
                duration = Mathf.Max(longestDurationIn, longestDurationOut);
            }

            // Clears the target's focus so no element appears focused while it animates in.
            targetViewController.ResetSelection();

            if (style == Transition.TransitionStyle.Simultaneous)
            {
                WillTransitionOut();
                targetViewController.WillTransitionIn();
                yield return StartCoroutine(PerformTransition(inTransitions, targetViewController, outTransitions, this, duration));
                DidTransitionOut();
            }
            else
            {
                WillTransitionOut();
                // A null list leaves that side unanimated in this phase.
                yield return StartCoroutine(PerformTransition(null, targetViewController, outTransitions, this, longestDurationOut));
                DidTransitionOut();

                targetViewController.WillTransitionIn();
                yield return StartCoroutine(PerformTransition(inTransitions, targetViewController, null, this, longestDurationIn));
            }


            // set focus after we are done transitioning
            targetViewController.SelectDefault();

            // Started without yielding, so the returned Coroutine completes before DelayedDisable
            // runs.
            StartCoroutine(DelayedDisable(targetViewController));
        }

        private IEnumerator DelayedDisable(ViewController targetViewController)
        {
            //add a frame delay to prevent the button clicker to look through
            //this UI because it is being disabled
            yield return 0;
            // Flags are cleared before this object is deactivated, then the target's
            // DidTransitionIn runs last.
            isTransitioning = false;
            targetViewController.isTransitioning = false;
            targetViewController.allowsUserInteraction = true;
            allowsUserInteraction = true;
            gameObject.SetActive(false);
            targetViewController.DidTransitionIn();
        }

        /// <summary>
        /// The in side moves from progress 0 to 1 and the out side from 1 to 0, where 1 means fully
        /// shown; both are pinned to their endpoints before and after the loop, and a zero duration
        /// skips the loop entirely.
        /// </summary>
        private IEnumerator PerformTransition(List<Transition> inTransitions, ViewController inTarget, List<Transition> outTransitions, ViewController outTarget, float duration)
        {
            if (inTransitions != null)
            {
                inTransitions.ForEach(x => x.OnTransitionStart(inTarget));
                inTransitions.ForEach(x => x.UpdateTransition(inTarget, 0f));
            }

            if (outTransitions != null)
            {
                outTransitions.ForEach(x => x.OnTransitionStart(outTarget));
                outTransitions.ForEach(x => x.UpdateTransition(outTarget, 1f));
            }

            float time = 0f;
            while (time < duration)
            {
                // Progress is taken before time advances, so the first looped frame repeats 0.
                float progress = time / duration;
                if (inTransitions != null)
                {
                    inTransitions.ForEach(x => x.UpdateTransition(inTarget, progress));
                }

                if (outTransitions != null)
                {
                    outTransitions.ForEach(x => x.UpdateTransition(outTarget, 1f - progress));
                }

                time += Time.deltaTime;

                yield return 0;
            }

            if (inTransitions != null)
            {
                inTransitions.ForEach(x => x.UpdateTransition(inTarget, 1f));
                inTransitions.ForEach(x => x.OnTransitionFinished(inTarget));
            }

            if (outTransitions != null)
            {
                outTransitions.ForEach(x => x.UpdateTransition(outTarget, 0f));
                outTransitions.ForEach(x => x.OnTransitionFinished(outTarget));
            }
        }

        private List<Transition> GetTransitions(Transition.TransitionType transitionType)
        {
            // A component of type Both lands in either list, so it plays out when leaving and in
            // when entering.
            Transition[] allTransitions = GetComponents<Transition>();
            List<Transition> appropriateTransitions = new List<Transition>();

            foreach (Transition t in allTransitions)
            {
                if (t.transitionType == Transition.TransitionType.Both || t.transitionType == transitionType)
                {
                    appropriateTransitions.Add(t);
                }
            }

            return appropriateTransitions;
        }

        #endregion

        #region logging

        protected void LogWarning(string message)
        {
            // Uses the runtime type, so messages name the concrete subclass.
            string typeName = GetType().Name;
            Debug.LogWarning(typeName + " warning: " + message);
        }

        protected void LogError(string message)
        {
            string typeName = GetType().Name;
            Debug.LogError(typeName + " error: " + message);
        }

        #endregion
    }
}
