using UnityEngine;

namespace FENRIREX
{
    /// <summary>
    /// A button of a ViewController: NGUI's OnClick (a tap, or the controller's SendMessage for
    /// Return) is passed on to the owning ViewController, which calls
    /// [elementIdentifier]_OnClick. Keyboard and stick focus is ordered by tabIndex.
    /// </summary>
    public class InteractableElement : MonoBehaviour
    {
        // Up/down navigation only moves focus away from TabOnly elements; KeepsFocus holds it.
        public enum InteractionType { TabOnly, KeepsFocus, }

        // What Return does while this element is focused.
        public enum OnClickBehaviour { Nothing, ActionElement, Self, }

        public InteractionType interactionType = InteractionType.TabOnly;
        public OnClickBehaviour onClickBehaviour = OnClickBehaviour.Self;

        // -1 keeps the element out of keyboard and stick navigation.
        public int tabIndex = -1;

        // Prefix of the handler name; empty means the object's name.
        public string elementIdentifier;

        // Free value for the handler, e.g. the row of a list cell's button.
        public int elementTag;

        public Color focusColor = new Color(1f, 1f, 0.6f, 1f);

        private bool hasFocus = false;
        private Color unfocusedColor;

        public bool HasFocus
        {
            get { return hasFocus; }
        }

        #region Focus

        /// <summary>
        /// Tints the element's widget while it has the focus.
        /// </summary>
        public void SetFocus()
        {
            if (hasFocus)
            {
                return;
            }

            hasFocus = true;
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                unfocusedColor = widget.color;
                widget.color = focusColor;
            }
        }

        public void LoseFocus()
        {
            if (!hasFocus)
            {
                return;
            }

            hasFocus = false;
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.color = unfocusedColor;
            }
        }

        #endregion

        #region Events

        // NGUI message
        void OnClick()
        {
            SendEvent("OnClick");
        }

        /// <summary>
        /// The owning ViewController is the nearest one up the parent chain. The identifier is
        /// taken from the name at the first event, after a spawned instance has been renamed.
        /// </summary>
        private void SendEvent(string eventName)
        {
            if (string.IsNullOrEmpty(elementIdentifier))
            {
                elementIdentifier = gameObject.name;
            }

            Transform t = transform;
            while (t != null)
            {
                ViewController viewController = t.GetComponent<ViewController>();
                if (viewController != null)
                {
                    viewController.InteractableElement_OnEvent(this, eventName);
                    return;
                }
                t = t.parent;
            }
        }

        #endregion
    }
}
