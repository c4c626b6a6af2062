/*
 * Lets the player change the tutorial robot after declining it in the confirm popup. LoadParts
 * copies the chosen part per slot and gives each filled slot the tutorial parts of the same type.
 * The slot buttons pick which slot the next and previous buttons act on. Those buttons cycle that
 * slot's list, rebuild the whole robot from every slot and play the new part's animation. Continue
 * hands the chosen DataKeys to the confirm popup, with this screen as the one that transitions.
 */
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

/// <summary>
/// Tutorial step reached when the player does not want the robot just assembled: any slot can be
/// changed again among the tutorial parts, in any order, before confirming once more.
/// </summary>
public class RobotAssemblyTutorialViewController : ViewController
{
	public SwitchRobotViewController robotController;
	public RobotAssemblyConfirmPopupViewController confirmPopup;

	/// <summary>
	/// The part chosen per slot. LoadParts makes its own copy so that swaps leave the caller's
	/// dictionary unchanged.
	/// </summary>
	private Dictionary<GarageFilter, RobotPartData> selectedParts = new Dictionary<GarageFilter, RobotPartData>();
	private Dictionary<GarageFilter, List<RobotPartData>> availableParts = new Dictionary<GarageFilter, List<RobotPartData>>();
	private GarageFilter currentPart = GarageFilter.Head;

	public void LoadParts(Dictionary<GarageFilter, RobotPartData> selectedParts)
	{
		this.selectedParts = new Dictionary<GarageFilter, RobotPartData>(selectedParts);

		// Only the slots the player filled can be changed, among the tutorial parts of that type.
		List<RobotPartInfoDTO> tutorialParts = Singleton<GameParameters>.Instance.GameInfo.RobotParts.FindAll(x => x.Locations.Contains("Tutorial"));
		availableParts.Clear();
		foreach (KeyValuePair<GarageFilter, RobotPartData> selected in selectedParts)
		{
			string type = selected.Value.robotPartInfoDTO.Type;
			// Each slot lists tutorial parts of its current part's Type. The lambda captures the
			// local type of that pass through the loop.
			availableParts.Add(selected.Key, tutorialParts.FindAll(p => p.Type == type).ConvertAll(p => new RobotPartData { robotPartInfoDTO = p }));
		}

		ShowSlot(GarageFilter.Head);
	}

	private void ShowSlot(GarageFilter slot)
	{
		currentPart = slot;

		UILabel partName = FindChildWithName<UILabel>("lbl_part_name");
		// A slot without a chosen part keeps the previous label text.
		if (partName != null && selectedParts.ContainsKey(slot))
		{
			partName.text = selectedParts[slot].robotPartInfoDTO.Name.ToUpper();
		}
	}

	/// <summary>
	/// Puts the next or previous tutorial part of the current slot on the robot.
	/// </summary>
	private void SwapPart(int step)
	{
		// A slot that was never filled has no list to cycle.
		if (!availableParts.ContainsKey(currentPart))
		{
			AudioController.Play("Failed");
			return;
		}

		List<RobotPartData> parts = availableParts[currentPart];
		// Compares info DTOs by reference. Adding Count keeps the index non-negative before the
		// modulo: with 4 parts, index 0 and step -1 give 3, and index 3 and step 1 give 0.
		int index = parts.FindIndex(p => p.robotPartInfoDTO == selectedParts[currentPart].robotPartInfoDTO);
		RobotPartData partData = parts[(index + step + parts.Count) % parts.Count];
		selectedParts[currentPart] = partData;

		Dictionary<GarageFilter, string> assetIdentifiers = new Dictionary<GarageFilter, string>();
		foreach (KeyValuePair<GarageFilter, RobotPartData> selected in selectedParts)
		{
			assetIdentifiers.Add(selected.Key, selected.Value.robotPartInfoDTO.AssetIdentifier);
		}

		// The robot is rebuilt from every slot, and the animation plays once loading ends.
		robotController.LoadRobot(assetIdentifiers, () =>
		{
			robotController.PlayPartAnimation(partData.robotPartInfoDTO.Type);
		});

		ShowSlot(currentPart);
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

	public void btn_next_part_OnClick()
	{
		SwapPart(1);
	}

	public void btn_previous_part_OnClick()
	{
		SwapPart(-1);
	}

	public void btn_continue_OnClick()
	{
		AudioController.Play("Btn_Forward");

		List<string> partList = new List<string>();
		foreach (KeyValuePair<GarageFilter, RobotPartData> robotPart in selectedParts)
		{
			// One DataKey per chosen slot.
			partList.Add(robotPart.Value.robotPartInfoDTO.DataKey);
		}

		// The popup calls back into this screen to move on after saving.
		confirmPopup.transitioningViewController = this;
		confirmPopup.Show(partList);
	}
}
