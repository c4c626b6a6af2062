/*
 * Drives a junkyard screen where the player picks owned robot parts, sees their combined resale
 * value and sells them to the server for nuts and bolts. Transitioning in announces the store room
 * and shows a loading spinner; once the transition finishes, the parts list is set up and reloaded
 * and the spinner is hidden. Each selection change recomputes the total from the part info table.
 * Selling sends the selected parts' GUIDs; on success user data is refreshed, and on failure an
 * error alert is shown and tracked in the popup list. A non-null spinner acts as a busy flag that
 * blocks the back button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

public class JunkyardViewController : ViewController
{
    public OwnedPartsViewController ownedPartsViewController;
    public ViewController backViewController;

    // Labels
    UILabel sellPriceLabel;

    // Spinner
    private SpinnerPopupViewController spinner = null;

    // popup management
    List<ViewController> openPopups = new List<ViewController>();

    // Keep track of the selected parts so we can calculate sell prices
    List<RobotPart> selectedParts;
    /// <summary>
    /// Sum of resale value times level over the current selection. It is reported to analytics on a
    /// successful sale and reset to zero on transition out.
    /// </summary>
    int totalSellPrice;

    void Start()
    {
        sellPriceLabel = FindChildWithName<UILabel>("lbl_total_sell_value");
        sellPriceLabel.text = "0";
        cancelElement = FindChildWithName<InteractableElement>("btn_back");
    }

    protected override void WillTransitionIn()
    {
        this.selectedParts = new List<RobotPart>();
        ownedPartsViewController.gameObject.SetActive(true);
        MainMenuViewController.currentActivePanel = this;

        Hashtable hash = new Hashtable();
        hash.Add("room", RoomsController.RoomType.Room_Store);
        NotificationCenter.PostNotification("NotificationRoomSetRoom", this, hash);

        // Make sure we have the spinner
        if (spinner == null)
        {
            spinner = SpinnerPopupViewController.CreateSpinner();
            spinner.Show("LOADING");
        }
    }

    protected override void DidTransitionIn()
    {
        SetupPartsList();
    }

    protected override void WillTransitionOut()
    {
        // Detaches the handler SetupPartsList attached. Because SetupPartsList also removes before
        // adding, at most one subscription ever exists.
        ownedPartsViewController.OmSelectionUpdate -= this.CaculateTotalPrice;
        ownedPartsViewController.ClearList();
        ownedPartsViewController.gameObject.SetActive(false);

        // Must be empty again, because btn_sell_OnClick refuses to sell while this list holds
        // parts.
        selectedParts = new List<RobotPart>();
    }

    protected override void DidTransitionOut()
    {
        totalSellPrice = 0;
        sellPriceLabel.text = "0";
    }

    private void SetupPartsList()
    {
        ownedPartsViewController.cellType = PartElement.CellType.NutsAndBolts;
        // Removing before adding keeps exactly one subscription when this runs again after a sale.
        ownedPartsViewController.OmSelectionUpdate -= this.CaculateTotalPrice;
        ownedPartsViewController.OmSelectionUpdate += this.CaculateTotalPrice;
        ownedPartsViewController.ReloadList();

        // Hide the spinner
        if (spinner != null)
        {
            spinner.Hide();
            spinner = null;
        }
    }

    private void CaculateTotalPrice()
    {
        // This local shadows the field of the same name, so the field used to guard selling is
        // left untouched here.
        List<RobotPart> selectedParts = ownedPartsViewController.SelectedParts;
        totalSellPrice = 0;
        
        foreach (RobotPart part in selectedParts)
        {
            // It might be easier to store this information on the robot part,
            // but this was designed to be flexible. The design could change.
            RobotPartInfoDTO dto = GameParameters.Instance.GameInfo.GetRobotPartInfoDTOById(part.RobotPartInfoID);
            // For example, a part whose info has ResellValue 5 at Level 3 adds 15 to the total.
            totalSellPrice = totalSellPrice + (dto.ResellValue * part.Level);
        }

        sellPriceLabel.text = totalSellPrice.ToString();
    }

    public void btn_back_OnClick()
    {
        // Back presses are ignored while any alert is open or the spinner is up, whether for
        // loading or selling.
        if (openPopups.Count > 0 || spinner != null)
        {
            return;
        }

        AudioController.Play("Btn_Back");
        TransitionToViewController(backViewController, true);
    }

    public void btn_sell_OnClick()
    {
        // A non-empty field means an earlier sale is still waiting for its callback, so a second
        // sell is refused, as is an empty selection.
        if (ownedPartsViewController.SelectedParts.Count == 0 || selectedParts.Count != 0)
        {
            AudioController.Play("Failed");
            return;
        }
        AudioController.Play("SellPart");

        // Make sure we have the spinner
        if (spinner == null)
        {
            spinner = SpinnerPopupViewController.CreateSpinner();
            spinner.Show("SELLING");
        }

        // Kept so the callback can report the sold parts to analytics. While it holds parts, it
        // also marks a sale in progress.
        selectedParts = ownedPartsViewController.SelectedParts;
        List<String> guids = new List<String>();
        foreach (RobotPart part in selectedParts)
        {
            guids.Add(part.GUID);
        }

        UserDAL.SellRobotPartsForNutsAndBolts(guids.ToArray(), new ServerCall.CompleteCallback(SellRobotPartsForNutsAndBoltsCallback));
    }

    private void SellRobotPartsForNutsAndBoltsCallback(Result result)
    {
        if (result.Success)
        {
            Singleton<FlurryController>.Instance.SellItemsCompleted(selectedParts, totalSellPrice);
            AudioController.Play("Btn_Back");

            // The same handler is used for a successful and a failed user update, so the spinner
            // is hidden either way. UserUpdated removes both subscriptions.
            GameParameters.Instance.User.OnUserUpdate += this.UserUpdated;
            GameParameters.Instance.User.OnUserUpdateFialed += this.UserUpdated;
            GameParameters.Instance.User.UpdateUserData(true, false);

            // Keeps the one CaculateTotalPrice handler, which a later transition out removes.
            SetupPartsList();
        }
        else
        {
            // Hide the spinner
            if (spinner != null)
            {
                spinner.Hide();
                spinner = null;
            }

            AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
            // Tracked so the back button stays disabled until the alert's callback hides it and
            // removes it from this list.
            openPopups.Add(alert);
            alert.ShowWithMessages(
                "ERROR-18", 
                "Info",
                "Error",
                "The robot parts couldn't be sold.",
                (AlertPopupViewController a) =>
                {
                    a.Hide();
                    if (openPopups.Contains(a))
                    {
                        openPopups.Remove(a);
                    }
                }
            );
        }
        // Clearing the list in both outcomes lets btn_sell_OnClick accept a new sale.
        selectedParts = new List<RobotPart>();
    }

    private void UserUpdated()
    {
        GameParameters.Instance.User.OnUserUpdate -= this.UserUpdated;
        GameParameters.Instance.User.OnUserUpdateFialed -= this.UserUpdated;

        // The list is reloaded and the label zeroed only if nothing is selected at this point. The
        // spinner is hidden regardless.
        if (ownedPartsViewController.SelectedParts.Count == 0)
        {
            ownedPartsViewController.ReloadList();
            sellPriceLabel.text = "0";
        }

        // Hide the spinner
        if (spinner != null)
        {
            spinner.Hide();
            spinner = null;
        }
    }
}
