using UnityEngine;

namespace FENRIREX
{
    /// <summary>
    /// An animation a ViewController runs when it is switched in or out; it sits on the
    /// controller's object and is driven by TransitionToViewController with a progress from 0
    /// (hidden) to 1 (shown).
    /// </summary>
    public abstract class Transition : MonoBehaviour
    {
        // Both is used entering and leaving.
        public enum TransitionType { In, Out, Both, }

        // Any Sequential transition makes the out animation finish before the in animation starts.
        public enum TransitionStyle { Simultaneous, Sequential, }

        public TransitionType transitionType = TransitionType.Both;
        public TransitionStyle transitionStyle = TransitionStyle.Simultaneous;

        // Seconds; the longest transition on each side sets the duration.
        public float idealDuration = 0.3f;

        public virtual void OnTransitionStart(ViewController viewController)
        {

        }

        public virtual void UpdateTransition(ViewController viewController, float progress)
        {

        }

        public virtual void OnTransitionFinished(ViewController viewController)
        {

        }
    }
}
