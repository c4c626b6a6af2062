/*
 * Repairs the broken part given to Show in one of three ways, each started by its own button:
 * gears, a spare duplicate of that part, or scrap parts picked from the list. Show works out the
 * repair value, looks up a duplicate and hooks the scrap list's selection changes to the
 * nuts-and-bolts label. The gears path runs OnRepairWithGears, then the bank callbacks, then
 * OnRepair; the other two call OnRepair directly. On success OnRepair refreshes the user, and
 * OnUserUpdated swaps in the refreshed part, hides the popup and raises OnRepairSuccessfull. A
 * live spinner marks a request in flight, and open alerts are kept in openPopups; both make the
 * buttons ignore clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

/// <summary>
/// Repairs a broken part in one of three ways: with gears (paid through the bank), with a spare copy
/// of the same part, or with scrap parts picked from the user's unused parts. A part needs its
/// repair value (resale value times level) in parts given up; nuts and bolts make up the rest.
/// </summary>
public class RepairPopupViewController : ViewController
{
	/// <summary>
	/// The list of the user's parts whose selection is the scrap offered. Show subscribes to it and
	/// Hide unsubscribes.
	/// </summary>
	public OwnedPartsViewController scrapPartsViewController;

	public event Action<RobotPartData> OnRepairSuccessfull;

	private RobotPartData partData;
	/// <summary>
	/// Set in Show as resale value times level, e.g. resale 50 at level 3 gives 150.
	/// </summary>
	private int repairValue;
	/// <summary>
	/// Another copy of the same part info that no configuration wears, or null. Null hides the
	/// duplicate button and makes its click do nothing.
	/// </summary>
	private RobotPart duplicatePart;
	/// <summary>
	/// Kept between the bank callbacks so that the last step can hand it to TransactionDAL. It is
	/// cleared once handed over.
	/// </summary>
	private TransactionDTO transactionResult;

	/// <summary>
	/// Non-null from a button press until the reply is handled.
	/// </summary>
	private SpinnerPopupViewController spinner;
	private List<ViewController> openPopups = new List<ViewController>();

	public void Show(RobotPartData part)
	{
		AudioController.Play("Popup");
		partData = part;
		repairValue = part.robotPartInfoDTO.ResellValue * part.robotPart.Level;

		User user = Singleton<GameParameters>.Instance.User;
		// Excludes the broken part itself by GUID and any part worn in a configuration. Find
		// returns the first match or null.
		duplicatePart = user.RobotParts.Find(p => p.GUID != part.robotPart.GUID && p.RobotPartInfoID == part.robotPart.RobotPartInfoID && !user.RobotConfigurations.Exists(c => c.Parts.Contains(p)));

		gameObject.SetActive(true);

		UILabel partName = FindChildWithName<UILabel>("lbl_repair_part_name");
		if (partName != null)
		{
			partName.text = part.robotPartInfoDTO.Name.ToUpper();
		}

		InteractableElement duplicateButton = FindChildWithName<InteractableElement>("btn_repair_duplicate");
		if (duplicateButton != null)
		{
			duplicateButton.gameObject.SetActive(duplicatePart != null);
		}

		scrapPartsViewController.gameObject.SetActive(true);
		scrapPartsViewController.cellType = PartElement.CellType.RepairValue;
		// Removing before adding keeps a single subscription when Show runs twice without Hide.
		scrapPartsViewController.OmSelectionUpdate -= UpdateNutsAndBoltsLabel;
		scrapPartsViewController.OmSelectionUpdate += UpdateNutsAndBoltsLabel;
		scrapPartsViewController.ReloadList();
		// Fills the label for the list's current selection before any change is made.
		UpdateNutsAndBoltsLabel();

		UIPanel panel = GetComponent<UIPanel>();
		StartCoroutine(FadePanelRoutine(panel.alpha, 1f));
	}

	public void Hide()
	{
		// Detached so the hidden list no longer drives this popup's label.
		scrapPartsViewController.OmSelectionUpdate -= UpdateNutsAndBoltsLabel;
		scrapPartsViewController.ClearList();
		scrapPartsViewController.gameObject.SetActive(false);

		UIPanel panel = GetComponent<UIPanel>();
		StartCoroutine(FadePanelRoutine(panel.alpha, 0f));
	}

	/// <summary>
	/// Nuts and bolts still needed once the given parts' repair values are counted, never below 0.
	/// </summary>
	private int NutsAndBoltsNeeded(List<RobotPart> givenParts)
	{
		int value = 0;
		foreach (RobotPart part in givenParts)
		{
			// For example, a scrap part with resale 20 at level 2 adds 40. Two of them against a
			// repair value of 150 leave 70, and parts worth more than 150 leave 0.
			value += Singleton<GameParameters>.Instance.GameInfo.GetRobotPartInfoDTOById(part.RobotPartInfoID).ResellValue * part.Level;
		}

		return Mathf.Max(0, repairValue - value);
	}

	private void UpdateNutsAndBoltsLabel()
	{
		UILabel nutsAndBolts = FindChildWithName<UILabel>("lbl_repair_nuts_and_bolts");
		if (nutsAndBolts != null)
		{
			nutsAndBolts.text = NutsAndBoltsNeeded(scrapPartsViewController.SelectedParts).ToString();
		}
	}

	#region Buttons

	/// <summary>
	/// The gears path checks no nuts and bolts here; the outcome comes back from the server.
	/// </summary>
	private void btn_repair_gears_OnClick()
	{
		if (spinner != null)
		{
			return;
		}

		AudioController.Play("Btn_Forward");
		ShowSpinner();
		UserDAL.RepairRobotPartWithGears(partData.robotPart.GUID, OnRepairWithGears);
	}

	private void btn_repair_duplicate_OnClick()
	{
		if (spinner != null || duplicatePart == null)
		{
			return;
		}

		// The duplicate counts at its own repair value, e.g. resale 50 at level 2 gives 100, which
		// leaves 50 of a 150 repair value.
		int amountNutsAndBolts = NutsAndBoltsNeeded(new List<RobotPart> { duplicatePart });
		if (!CanAfford(amountNutsAndBolts))
		{
			return;
		}

		AudioController.Play("Btn_Forward");
		ShowSpinner();
		Singleton<FlurryController>.Instance.PartRepiar(partData.robotPartInfoDTO.DataKey, 0, amountNutsAndBolts, 0, 1);
		UserDAL.RepairRobotPartWithDuplicateAndNutsAndBolts(partData.robotPart.GUID, duplicatePart.GUID, amountNutsAndBolts, OnRepair);
	}

	private void btn_repair_scrap_OnClick()
	{
		List<RobotPart> scrapParts = scrapPartsViewController.SelectedParts;
		// A busy popup or an empty selection only plays the failed sound.
		if (spinner != null || scrapParts.Count == 0)
		{
			AudioController.Play("Failed");
			return;
		}

		int amountNutsAndBolts = NutsAndBoltsNeeded(scrapParts);
		if (!CanAfford(amountNutsAndBolts))
		{
			return;
		}

		AudioController.Play("Btn_Forward");
		ShowSpinner();

		// The server gets GUIDs, while the report gets each part's DataKey.
		string[] scrapGUIDs = scrapParts.ConvertAll(p => p.GUID).ToArray();
		List<string> userPartDataKeys = scrapParts.ConvertAll(p => Singleton<GameParameters>.Instance.GameInfo.GetRobotPartInfoDTOById(p.RobotPartInfoID).DataKey);
		Singleton<FlurryController>.Instance.PartRepiar(partData.robotPartInfoDTO.DataKey, repairValue, amountNutsAndBolts, 0, scrapParts.Count, userPartDataKeys);
		UserDAL.RepairRobotPartWithScrapAndNutsAndBolts(partData.robotPart.GUID, scrapGUIDs, amountNutsAndBolts, OnRepair);
	}

	private void btn_cancel_OnClick()
	{
		// Cancel waits until the request finishes and every alert is closed.
		if (spinner != null || openPopups.Count > 0)
		{
			return;
		}

		AudioController.Play("Btn_Back");
		Hide();
	}

	#endregion

	#region Server

	/// <summary>
	/// A gears repair comes back as a transaction to settle through the bank, as other gear
	/// purchases do; in the editor the bank step is skipped.
	/// </summary>
	private void OnRepairWithGears(Result result)
	{
		// OnRepair shows the matching alert for a failure.
		if (!result.Success)
		{
			OnRepair(result);
			return;
		}

		transactionResult = result.GetData<TransactionDTO>();
		// Without a transaction ID there is nothing to settle with the bank, so the result is
		// treated as final.
		if (transactionResult == null || string.IsNullOrEmpty(transactionResult.transactionID))
		{
			OnRepair(result);
		}
		else if (Utilities.IsEditorPlatform)
		{
			TransactionDAL.HandleTransaction(transactionResult, OnRepair);
			transactionResult = null;
		}
		else
		{
			// The bank transaction is fetched first, then continued in OnGetTransaction.
			Ixdalor.BankDebit.getTransaction(transactionResult.transactionID, OnGetTransaction);
		}
	}

	private void OnGetTransaction(Ixdalor.SimpleAPIStatus status, Ixdalor.Error error, Ixdalor.Transaction transaction)
	{
		// Even when the fetch fails, the held transaction still goes to TransactionDAL.
		if (error != null)
		{
			Debug.LogError("OnGetTransaction: Error: " + error.localizedDescription + "; " + error.code + "; " + error.domain);
			TransactionDAL.HandleTransaction(transactionResult, OnRepair);
			transactionResult = null;
		}
		else
		{
			Ixdalor.BankDebit.continueTransaction(transaction, OnTransactionContinued);
		}
	}

	private void OnTransactionContinued(Ixdalor.CancelableAPIStatus status, Ixdalor.Error error, Ixdalor.Transaction transaction)
	{
		if (error != null)
		{
			Debug.LogError("OnTransactionContinued: Error: " + error.localizedDescription + "; " + error.code + "; " + error.domain);
		}
		// The server decides the outcome either way.
		TransactionDAL.HandleTransaction(transactionResult, OnRepair);
		transactionResult = null;
	}

	/// <summary>
	/// The repaired part comes from the refreshed user data, which is then handed to the listeners.
	/// </summary>
	private void OnRepair(Result result)
	{
		if (result.Success)
		{
			User user = Singleton<GameParameters>.Instance.User;
			// The same handler serves update and failure, so the spinner closes and the popup
			// hides either way.
			user.OnUserUpdate += OnUserUpdated;
			user.OnUserUpdateFialed += OnUserUpdated;
			// Refreshed so that the repaired part can be read back from the user data.
			user.UpdateUserData(true, false);
			return;
		}

		HideSpinner();

		switch (result.ErrorInfo.Message)
		{
		// Closes the spinner without an alert.
		case "transaction_not_authorized":
			break;
		case "insufficient_currency":
			ShowAlert("ERROR-24", "Info", "Error", "You do not have enough currency to repair this part.");
			break;
		default:
			ShowAlert("ERROR-38", "Info", "Error", "The robot part couldn't be repaired.");
			break;
		}
	}

	private void OnUserUpdated()
	{
		User user = Singleton<GameParameters>.Instance.User;
		// Unsubscribed at once so that later user updates don't run this again.
		user.OnUserUpdate -= OnUserUpdated;
		user.OnUserUpdateFialed -= OnUserUpdated;

		HideSpinner();
		AchievementsUtil.AwardAchievement(GameConstants.AchievementIDs.Repair);

		RobotPart repairedPart = user.RobotParts.Find(p => p.GUID == partData.robotPart.GUID);
		// If the refreshed parts lack the GUID, partData keeps the part it had.
		if (repairedPart != null)
		{
			partData.robotPart = repairedPart;
		}

		// Hidden before listeners hear of the repair.
		Hide();

		if (OnRepairSuccessfull != null)
		{
			OnRepairSuccessfull(partData);
		}
	}

	#endregion

	private bool CanAfford(int amountNutsAndBolts)
	{
		// Having exactly the amount is enough.
		if (amountNutsAndBolts <= Singleton<GameParameters>.Instance.User.CurrencyNutsAndBolts)
		{
			return true;
		}

		AudioController.Play("Failed");
		ShowAlert("ERROR-24", "Info", "Error", "You do not have enough nuts and bolts to repair this part.");
		return false;
	}

	private void ShowAlert(string key, string title, string subTitle, string message)
	{
		AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
		// Counted until its close callback removes it, which keeps cancel blocked meanwhile.
		openPopups.Add(alert);
		alert.ShowWithMessages(key, title, subTitle, message, delegate(AlertPopupViewController a)
		{
			a.Hide();
			openPopups.Remove(a);
		});
	}

	private void ShowSpinner()
	{
		spinner = SpinnerPopupViewController.CreateSpinner();
		spinner.Show("REPAIRING");
	}

	private void HideSpinner()
	{
		// Does nothing when no spinner is shown.
		if (spinner == null)
		{
			return;
		}

		spinner.Hide();
		spinner = null;
	}
}
