using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

/// <summary>
/// The garage's assembly screen: a tab per slot lists the parts the user owns for it, tapping one
/// puts it on the selected robot, and leaving sends the changed configurations to the server.
/// </summary>
public class RobotAssemblyViewController : ViewController
{
	public ViewController backViewController;
	public SwitchRobotViewController switchRobotViewController;
	public OwnedPartsViewController ownedPartsViewController;

	private GarageFilter currentFilter = GarageFilter.Head;
	private bool configurationChanged;

	private SpinnerPopupViewController spinner;
	private List<ViewController> openPopups = new List<ViewController>();

	void Start()
	{
		cancelElement = FindChildWithName<InteractableElement>("btn_back");
	}

	protected override void WillTransitionIn()
	{
		Hashtable data = new Hashtable();
		data.Add("title", "ROBOT ASSEMBLY");
		NotificationCenter.PostNotification("NotificationSetMenuTitle", this, data);
		MainMenuViewController.currentActivePanel = this;

		User user = Singleton<GameParameters>.Instance.User;
		// Bought slots start as the same object as the slot they were copied from, so the selected
		// one gets its own copy before any part is changed.
		UserRobotConfiguration current = user.RobotConfigurations[user.SelectedRobot];
		UserRobotConfiguration configuration = new UserRobotConfiguration();
		configuration.Legs = current.Legs;
		configuration.Torso = current.Torso;
		configuration.ArmLeft = current.ArmLeft;
		configuration.ArmRight = current.ArmRight;
		configuration.Head = current.Head;
		configuration.Accessory = current.Accessory;
		configuration.CircuitBoardID = current.CircuitBoardID;
		user.RobotConfigurations[user.SelectedRobot] = configuration;

		configurationChanged = false;
		switchRobotViewController.HideSwitchButtons();

		ownedPartsViewController.gameObject.SetActive(true);
		ownedPartsViewController.OmSelectionUpdate += OnPartSelected;
		ShowSlot(GarageFilter.Head);
	}

	protected override void WillTransitionOut()
	{
		ownedPartsViewController.OmSelectionUpdate -= OnPartSelected;
		ownedPartsViewController.ClearList();
		// The list may be the junkyard's too, which lists every spare part.
		ownedPartsViewController.filter = GarageFilter.None;
		ownedPartsViewController.gameObject.SetActive(false);
		switchRobotViewController.ShowSwitchButtons();
	}

	private void ShowSlot(GarageFilter slot)
	{
		currentFilter = slot;
		ownedPartsViewController.cellType = PartElement.CellType.NutsAndBolts;
		ownedPartsViewController.filter = slot;
		ownedPartsViewController.ReloadList();
	}

	/// <summary>
	/// The tapped part goes on the robot in the current slot, and the list starts a fresh selection.
	/// </summary>
	private void OnPartSelected()
	{
		List<RobotPart> selected = ownedPartsViewController.SelectedParts;
		if (selected.Count == 0)
		{
			return;
		}

		RobotPart part = selected[selected.Count - 1];
		User user = Singleton<GameParameters>.Instance.User;
		UserRobotConfiguration configuration = user.RobotConfigurations[user.SelectedRobot];

		switch (currentFilter)
		{
		case GarageFilter.Head:
			configuration.Head = part;
			break;
		case GarageFilter.Torso:
			configuration.Torso = part;
			break;
		case GarageFilter.LeftArms:
			configuration.ArmLeft = part;
			break;
		case GarageFilter.RightArms:
			configuration.ArmRight = part;
			break;
		case GarageFilter.Legs:
			configuration.Legs = part;
			break;
		}

		configurationChanged = true;

		RobotPartData partData = new RobotPartData();
		partData.robotPart = part;
		partData.robotPartInfoDTO = Singleton<GameParameters>.Instance.GameInfo.GetRobotPartInfoDTOById(part.RobotPartInfoID);
		Singleton<FlurryController>.Instance.UpdateRobotRig(true, partData);

		switchRobotViewController.LoadRobot(partData.robotPartInfoDTO.Type);
		ShowSlot(currentFilter);
	}

	public void btn_head_OnClick()
	{
		AudioController.Play("Btn_Forward");
		ShowSlot(GarageFilter.Head);
	}

	public void btn_torso_OnClick()
	{
		AudioController.Play("Btn_Forward");
		ShowSlot(GarageFilter.Torso);
	}

	public void btn_left_arm_OnClick()
	{
		AudioController.Play("Btn_Forward");
		ShowSlot(GarageFilter.LeftArms);
	}

	public void btn_right_arm_OnClick()
	{
		AudioController.Play("Btn_Forward");
		ShowSlot(GarageFilter.RightArms);
	}

	public void btn_legs_OnClick()
	{
		AudioController.Play("Btn_Forward");
		ShowSlot(GarageFilter.Legs);
	}

	/// <summary>
	/// An unchanged robot just goes back; a changed one is stored on the server first.
	/// </summary>
	public void btn_back_OnClick()
	{
		if (openPopups.Count > 0 || spinner != null)
		{
			return;
		}

		AudioController.Play("Btn_Back");

		if (!configurationChanged)
		{
			TransitionToViewController(backViewController, true);
			return;
		}

		spinner = SpinnerPopupViewController.CreateSpinner();
		spinner.Show("SAVING");

		UserDAL.UpdateRobotConfigurations(Singleton<GameParameters>.Instance.User.GetUserRobotConfigurationDTOs(), OnUpdateRobotConfigurations);
	}

	private void OnUpdateRobotConfigurations(Result result)
	{
		spinner.Hide();
		spinner = null;

		if (result.Success)
		{
			configurationChanged = false;
			TransitionToViewController(backViewController, true);
			return;
		}

		AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
		openPopups.Add(alert);
		alert.ShowWithMessages("ERROR-14", "UPDATE FAILED", "ERROR", result.ErrorInfo.Message, delegate(AlertPopupViewController a)
		{
			a.Hide();
			openPopups.Remove(a);
		});
	}
}
