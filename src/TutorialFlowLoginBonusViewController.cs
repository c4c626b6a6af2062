/*
 * During the tutorial flow, on transition in, it fetches the login prizes while a spinner shows
 * and hands them to the login-bonus view. When no bonus is available, it goes straight to that
 * view's back view controller.
 */
using UnityEngine;
using FENRIREX;

public class TutorialFlowLoginBonusViewController : ViewController
{
    public LoginBonusViewController loginBonusViewController;
    
    private SpinnerPopupViewController spinner;


    protected override void DidTransitionIn()
    {
        base.DidTransitionIn();
        if(Singleton<GameParameters>.Instance.User.isLoginBonusAvailable) {
            this.ShowSpinner("LOADING");
            UserDAL.GetLoginPrizes(OnLoginPrizesReceived);
        } else {
            TransitionToViewController(loginBonusViewController.backViewController);
        }
    }


    private void OnLoginPrizesReceived(Result result)
    {
        this.HideSpinner();

        // On success the availability flag is cleared and user data refreshed before the awards
        // are passed on. On failure the error is printed and no transition happens.
        if(result.Success)
        {
            Singleton<GameParameters>.Instance.User.isLoginBonusAvailable = false;
            Singleton<GameParameters>.Instance.User.UpdateUserData();
            loginBonusViewController.loginPriceAwards = result.GetData<LoginPriceAwardsDTO>();
            TransitionToViewController(loginBonusViewController);
        }
        else
        {
            result.ErrorInfo.DebugPrintError();
        }
    }


    private void ShowSpinner(string message)
    {
        // Keeps at most one spinner; HideSpinner clears the field so a later call can create one
        // again.
        if(spinner != null) { return; }
        spinner = SpinnerPopupViewController.CreateSpinner();
        spinner.Show(message);
    }


    private void HideSpinner()
    {
        if(spinner == null) { return; }
        spinner.Hide();
        spinner = null;
    }
}
