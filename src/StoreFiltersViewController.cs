/*
 * Drives the store's slide-out filter panel and its three filter toggles. The parent of btn_filter
 * slides between x = 91 (hidden) and x = 0 (shown), while the button turns between 0 and 180
 * degrees. That rotation is the only record of whether the panel is open. Each toggle flips one
 * flag in selectedFilter, updates its button's selected look and raises OnSettingsChanged with the
 * full set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FENRIREX;

public class StoreFiltersViewController : ViewController
{
    #region Delegates
    public delegate void SettingsChangedCallback(StoreFilter filterMethod);

    #endregion

    #region Events
    /// <summary>
    /// The empty default delegate lets ToggleFilter raise the event with no subscribers and no null
    /// check.
    /// </summary>
    public event SettingsChangedCallback OnSettingsChanged = delegate { };
    #endregion

    #region Declarations

    public StoreFilter selectedFilter;

    #endregion
    public bool IsVisible
    {
        get
        {
            var btn_filter = this.FindChildWithName<Transform>("btn_filter");
            var buttonRot = btn_filter.localRotation;
            // Below one degree of z rotation counts as hidden. Partway through an animation, any
            // angle of one degree or more counts as shown.
            return (buttonRot.eulerAngles.z < 1.0f) ? false : true;
        }
    }

    void Start()
    {
        // Starts hidden, with no animation.
        SetVisible(false, false);
    }
    #region Methods
    void btn_filter_OnClick()
    {
        if(IsVisible)
            AudioController.Play("FilterDown");
        else
            AudioController.Play("FilterUp");
        // IsVisible still reads the old state here, because the rotation changes only inside
        // SetVisible.
        SetVisible(!IsVisible, animated: true);
    }

    public void SetVisible(bool visible, bool animated)
    {

        var btn_filter = this.FindChildWithName<Transform>("btn_filter");
        var panel = btn_filter.parent;

        if (!animated)
        {
            if (visible)
            {
                panel.transform.localPosition = new Vector3(0, -20, 0);
                btn_filter.transform.localRotation = Quaternion.Euler(0, 0, 180);
            }
            else
            {
                panel.transform.localPosition = new Vector3(91, -20, 0);
                btn_filter.transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }
        else
        {
            StartCoroutine(MovePanel(panel, btn_filter, visible));
        }
    }

    IEnumerator MovePanel(Transform panel, Transform button, bool visible)
    {
        
        float time = 0.0f;
        float  duration = 0.3f;

        var fromPosition = panel.transform.localPosition;
        // Only x changes; y and z stay where the panel is.
        var goalPosition = new Vector3(visible ? 0 : 91, fromPosition.y, fromPosition.z);

        var fromRotation = button.transform.localRotation;
        var goalRotation = Quaternion.Euler(0, 0, visible ? 180 : 0);
        while (time < duration)
        {
            time += Time.deltaTime;

            var progress = time / duration;
            // Squared progress eases in, the same curve used for the spinner fades.
            progress *= progress;

            panel.transform.localPosition = Vector3.Lerp(fromPosition, goalPosition, progress);
            button.transform.localRotation = Quaternion.Slerp(fromRotation, goalRotation, progress);

            yield return 0;
        }

        // Snaps to the goal, because the last step can stop short of or pass the duration.
        panel.transform.localPosition = goalPosition;
        button.transform.localRotation = goalRotation;
    }

    void btn_filter_circuit_boards_OnClick()
    {
        ToggleFilter(StoreFilter.CircuitBoards);
        AudioController.Play("Btn_Small");

        var control = this.FindChildWithName<SelectableImageButton>("btn_filter_circuit_boards");
        // The button's look follows the flag as it stands after the toggle.
        control.IsSelected = (selectedFilter & StoreFilter.CircuitBoards) == StoreFilter.CircuitBoards;

    }

    void btn_filter_currency_OnClick()
    {
        ToggleFilter(StoreFilter.Currency);
        AudioController.Play("Btn_Small");

        var control = this.FindChildWithName<SelectableImageButton>("btn_filter_currency");
        control.IsSelected = (selectedFilter & StoreFilter.Currency) == StoreFilter.Currency;
    }

    void btn_filter_items_OnClick()
    {
        ToggleFilter(StoreFilter.Items);
        AudioController.Play("Btn_Small");

        var control = this.FindChildWithName<SelectableImageButton>("btn_filter_items");
        control.IsSelected = (selectedFilter & StoreFilter.Items) == StoreFilter.Items;
        
    }

    void ToggleFilter(StoreFilter filter)
    {
        // If all bits of filter are set, XOR clears them; otherwise OR sets them. For example,
        // Currency toggled with Items gives Currency|Items, and toggling Items again returns
        // Currency.
        if ((selectedFilter & filter) == filter)
        {
            selectedFilter = selectedFilter ^ filter;
        }
        else
        {
            selectedFilter = selectedFilter | filter;
        }

        // Raised on every toggle with the whole combined set, not just the changed flag.
        OnSettingsChanged(selectedFilter);

    }
    #endregion

}
