/*
 * Runs the login bonus as two stages chained by events. After the transition in, the consecutive
 * list is filled from loginPriceAwards; its done event reveals, fills and animates the cumulative
 * list, whose done event finally shows the continue button. Each handler unsubscribes itself
 * before moving on, and leaving the screen detaches and unloads both lists, so the next visit
 * starts again from WillTransitionIn's reset.
 */
using System.Collections;
using UnityEngine;
using FENRIREX;

/// <summary>
/// Shows the day's login awards: first the consecutive-login reward, then the cumulative
/// milestones, then continue goes back to backViewController.
/// </summary>
public class LoginBonusViewController : ViewController
{
    public ViewController backViewController;
    public ConsecutiveBonusViewController consecutiveBonusViewController;
    public CumulativeBonusViewController cumulativeBonusViewController;

    public LoginPriceAwardsDTO loginPriceAwards;

    protected override void WillTransitionIn()
    {
        base.WillTransitionIn();

        // Continue stays hidden until the cumulative stage reports done, so the player cannot
        // leave partway through the sequence.
        SetContinueActive(false);
        consecutiveBonusViewController.gameObject.SetActive(true);
        cumulativeBonusViewController.gameObject.SetActive(false);
    }

    protected override void DidTransitionIn()
    {
        base.DidTransitionIn();
        StartCoroutine(ShowAwards());
    }

    protected override void WillTransitionOut()
    {
        base.WillTransitionOut();

        // Removing a handler that was never added does nothing in C#, so leaving before either
        // stage finished still detaches only what was attached.
        consecutiveBonusViewController.ConsecutiveBonusDone -= OnConsecutiveBonusDone;
        cumulativeBonusViewController.CumulativeBonusDone -= OnCumulativeBonusDone;
        consecutiveBonusViewController.Unload();
        cumulativeBonusViewController.Unload();
        consecutiveBonusViewController.gameObject.SetActive(false);
        cumulativeBonusViewController.gameObject.SetActive(false);
    }

    private IEnumerator ShowAwards()
    {
        // One frame lets the newly shown list start, so LoadData can fill its list view.
        yield return null;

        consecutiveBonusViewController.LoadData(
            loginPriceAwards.ConsecutiveNumberOfLogins,
            loginPriceAwards.LoginConsecutiveInfoList,
            loginPriceAwards.ConsecutiveParts,
            loginPriceAwards.ConsecutiveIcons,
            loginPriceAwards.ConsecutivePrize);

        consecutiveBonusViewController.ConsecutiveBonusDone += OnConsecutiveBonusDone;
        consecutiveBonusViewController.ScrollToCurrent();
    }

    private void OnConsecutiveBonusDone()
    {
        // Unsubscribing first means a repeated done event cannot start the milestone stage a
        // second time.
        consecutiveBonusViewController.ConsecutiveBonusDone -= OnConsecutiveBonusDone;
        StartCoroutine(ShowMilestones());
    }

    private IEnumerator ShowMilestones()
    {
        cumulativeBonusViewController.gameObject.SetActive(true);
        // The cumulative list starts inactive, so it is activated before the one-frame wait,
        // unlike ShowAwards, where WillTransitionIn already activated its list.
        yield return null;

        cumulativeBonusViewController.LoadData(loginPriceAwards);
        cumulativeBonusViewController.CumulativeBonusDone += OnCumulativeBonusDone;
        cumulativeBonusViewController.ScrollToCurrent();
        cumulativeBonusViewController.StartAnimation();
    }

    private void OnCumulativeBonusDone()
    {
        cumulativeBonusViewController.CumulativeBonusDone -= OnCumulativeBonusDone;
        SetContinueActive(true);
    }

    private void SetContinueActive(bool active)
    {
        // The button is looked up on every call rather than cached; if none is found, nothing
        // changes.
        InteractableElement continueButton = FindChildWithName<InteractableElement>("btn_continue");
        if (continueButton != null)
        {
            continueButton.gameObject.SetActive(active);
        }
    }

    private void btn_continue_OnClick()
    {
        AudioController.Play("Btn_Forward");
        TransitionToViewController(backViewController, true);
    }
}
