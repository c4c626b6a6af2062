/*
 * Runs the tutorial step in which the player builds a robot slot by slot from parts tagged
 * "Tutorial". Start groups those parts by slot, starts every slot with "RobotNekd" and shows the
 * first three head parts. Each equip button puts one part into its slot and reloads the robot.
 * Continue moves through Head, Torso, Left arm, Right arm and Legs, reporting each step, and after
 * Legs it opens a confirm popup listing the chosen parts. Pressing No there hands the selection to
 * robotAssemblyTutorialViewController and transitions to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENRIREX;
using UnityEngine;

public class AssemblyTutorialViewController : ViewController
{
	public RobotAssemblyTutorialViewController robotAssemblyTutorialViewController;
	public SwitchRobotViewController robotController;
	public RobotAssemblyConfirmPopupViewController confirmPopup;
	
	/// <summary>
	/// Holds one entry per slot, where the last part equipped wins. ContinueTutorial reads it, and
	/// a No press passes it on.
	/// </summary>
	private Dictionary<GarageFilter, RobotPartData> selectedRobotParts = new Dictionary<GarageFilter, RobotPartData>();
	/// <summary>
	/// Filled once in Start. A slot key exists only if some tutorial part has that type, and
	/// indexing a missing key throws, so every slot that Continue visits needs tutorial parts.
	/// </summary>
	private Dictionary<GarageFilter, List<RobotPartData>> availableParts = new Dictionary<GarageFilter, List<RobotPartData>>();
	/// <summary>
	/// Maps each slot to the asset identifier sent to LoadRobot. "RobotNekd" marks a slot with no
	/// pick yet, which Update and btn_continue_OnClick both check.
	/// </summary>
	private Dictionary<GarageFilter, string> assetIdentifiers = new Dictionary<GarageFilter, string>();
	
	/// <summary>
	/// Names the slot being chosen; it becomes None after Legs.
	/// </summary>
	private GarageFilter currentPart = GarageFilter.Head;
	
	/// <summary>
	/// Holds the list last shown; the three equip buttons use indices 0 to 2 of it.
	/// </summary>
	private List<RobotPartData> parts;

	private RobotPartInfoDTO lastSwappedRobotPart;
	private CircuitBoardInfoDTO lastSwappedCircuitBoard;
	/// <summary>
	/// Counts the equips since the last accepted Continue; that press reports the count and then
	/// resets it to zero.
	/// </summary>
	private int swappingCounter;

	void Start()
	{
		// Each part's type is mapped to a slot, and parts with unknown types are grouped under
		// None.
		List<RobotPartInfoDTO> tutorialParts = Singleton<GameParameters>.Instance.GameInfo.RobotParts.FindAll(x => x.Locations.Contains("Tutorial"));
		foreach (RobotPartInfoDTO part in tutorialParts)
		{
            RobotPartData data = new RobotPartData();
            data.robotPartInfoDTO = part;
			GarageFilter filter = GetGarageFilterForType(part.Type);
			if(!availableParts.ContainsKey(filter))
			{
				availableParts.Add(filter, new List<RobotPartData>());
			}
			
			availableParts[filter].Add(data);
		}
		
		// All five slots start at "RobotNekd", so Continue is refused until the player makes a
		// pick in the current slot.
		assetIdentifiers.Add(GarageFilter.Legs, "RobotNekd");
		assetIdentifiers.Add(GarageFilter.Head, "RobotNekd");
		assetIdentifiers.Add(GarageFilter.Torso, "RobotNekd");
		assetIdentifiers.Add(GarageFilter.LeftArms, "RobotNekd");
		assetIdentifiers.Add(GarageFilter.RightArms, "RobotNekd");
		
		// With a null callback, the first load plays no part animation.
		robotController.LoadRobot(assetIdentifiers, null);
		robotController.HideCircuitBoard();
		DisplayParts(availableParts[currentPart]);
		
		// The handler is added here for the view shown from the start and in WillTransitionIn for
		// one shown by a transition; each first removes a copy the other added, so a No press runs
		// it once.
		confirmPopup.OnNoPressed -= HandleOnNoPressed;
		confirmPopup.OnNoPressed += HandleOnNoPressed;
	}

	protected override void WillTransitionIn ()
	{
		base.WillTransitionIn ();
		Debug.Log ("WillTransitionIn");
		
		confirmPopup.OnNoPressed -= HandleOnNoPressed;
		confirmPopup.OnNoPressed += HandleOnNoPressed;
	}
	
	protected override void WillTransitionOut ()
	{
		base.WillTransitionOut ();
		Debug.Log ("WillTransitionOut");
		
		// The handler is removed when this view leaves, so No presses do not reach it while it is
		// out of view.
		confirmPopup.OnNoPressed -= HandleOnNoPressed;
	}

	/// <summary>
	/// Every frame this finds btn_continue by name and shows it only when the current slot holds a
	/// pick. For None, Accessories and CircuitBoards, the button keeps its last state. In the
	/// editor, keys 1 to 3 equip that part and continue in one step.
	/// </summary>
	void Update()
	{
		GameObject btn_continue = FindChildWithName("btn_continue");
		if(btn_continue != null)
		{
			if(currentPart != GarageFilter.Accessories && 
			   currentPart != GarageFilter.CircuitBoards &&
			   currentPart != GarageFilter.None)
			{
				btn_continue.SetActive(assetIdentifiers[currentPart] != "RobotNekd");
			}
		}
		
		if(Utilities.IsEditorPlatform)
		{	
			if(Input.GetKeyDown(KeyCode.Alpha1))
			{
				btn_equip_part_0_OnClick();
				btn_continue_OnClick();
			}
			if(Input.GetKeyDown(KeyCode.Alpha2))
			{
				btn_equip_part_1_OnClick();
				btn_continue_OnClick();
			}
			if(Input.GetKeyDown(KeyCode.Alpha3))
			{
				btn_equip_part_2_OnClick();
				btn_continue_OnClick();
			}
		}
		
	}

	void HandleOnNoPressed()
	{
		Debug.Log("No pressed");
		
		// The selection is handed over before the transition so the target view has the parts when
		// it appears.
		robotAssemblyTutorialViewController.LoadParts(selectedRobotParts);
		TransitionToViewController(robotAssemblyTutorialViewController, true);
	}

	/// <summary>
	/// With fewer than three parts nothing changes, so parts and the labels keep the previous
	/// slot's contents. Only the first three parts are ever shown.
	/// </summary>
	public void DisplayParts(List<RobotPartData> partList)
	{
		if(partList.Count < 3)
		{
			return;
		}
		
		parts = partList;
		
		for (int i = 0; i < 3; i++) 
		{
			SetPart(i, partList[i]);
		}
	}

	/// <summary>
	/// A part with a DTO is treated as a robot part, and otherwise as a circuit board. For example,
	/// AssetIdentifier "A" and Type "head" give "A_head_icon" under "Icons/". Icons are set
	/// asynchronously when the load callback runs.
	/// </summary>
	public void SetPart(int partIndex, RobotPartData partData)
	{
        if(partData.robotPartInfoDTO != null)
        {
            RobotPartInfoDTO part = partData.robotPartInfoDTO;

            UILabel partType = FindChildWithName<UILabel>("lbl_part_type_part_" + partIndex);
            if (partType != null) {
                partType.text = part.DisplayableType;
            }

            UILabel partName = FindChildWithName<UILabel>("lbl_part_name_part_" + partIndex);
            if (partName != null) {
                partName.text = part.Name.ToUpper();
            }

            UITexture partIcon = FindChildWithName<UITexture>("tex_part_" + partIndex);
            if (partIcon != null) {
                string fileName = part.AssetIdentifier + "_" + part.Type + "_icon";
                Singleton<AssetBundles>.Instance.LoadAsset(fileName, "Icons/", true, (UnityEngine.Object asset) => {
                    Texture texture = asset as Texture;
                    partIcon.mainTexture = texture;
                });
            }
        }
        else
        {
            CircuitBoardInfoDTO circuitBoard = partData.circuitBoard;

            UILabel partType = FindChildWithName<UILabel>("lbl_part_type_part_" + partIndex);
            if (partType != null) {
                partType.text = circuitBoard.Name.ToUpper();
            }

            UILabel partName = FindChildWithName<UILabel>("lbl_part_name_part_" + partIndex);
            if (partName != null) {
                partName.text = string.Empty;
            }

            UITexture partIcon = FindChildWithName<UITexture>("tex_part_" + partIndex);
            if (partIcon != null) {
                Singleton<AssetBundles>.Instance.LoadAsset(partData.Icon, "Icons/", true, (UnityEngine.Object asset) => {
                    Texture texture = asset as Texture;
                    partIcon.mainTexture = texture;
                });
            }
        }
	}

	public void btn_equip_part_0_OnClick()
	{
		EquipPart(parts[0]);
	}

	public void btn_equip_part_1_OnClick()
	{
		EquipPart(parts[1]);
	}

	public void btn_equip_part_2_OnClick()
	{
		EquipPart(parts[2]);
	}
	
	/// <summary>
	/// The slot comes from the part's own type, not from currentPart. The part animation plays only
	/// after LoadRobot finishes.
	/// </summary>
	public void EquipPart(RobotPartData partData)
	{
		swappingCounter++;
		
		RobotPartInfoDTO part = partData.robotPartInfoDTO;
		lastSwappedRobotPart = part;
		
		GarageFilter filter = GetGarageFilterForType(part.Type);
		assetIdentifiers[filter] = part.AssetIdentifier;
		selectedRobotParts[filter] = partData;
		
		robotController.LoadRobot(assetIdentifiers, ()=>
		                          {
			robotController.PlayPartAnimation(part.Type);
		});
	}

	private void UpdateInstructions(string newInstruction)
	{
		UILabel lbl_instructions = FindChildWithName<UILabel>("lbl_instructions");
		if(lbl_instructions == null)
		{
			return;
		}
		lbl_instructions.text = newInstruction;
	}

	public void btn_continue_OnClick()
	{
        // A currentPart of None, reached after Legs, has no slot to continue from.
        if (!assetIdentifiers.ContainsKey(currentPart) || assetIdentifiers[currentPart] == "RobotNekd")
        {
            AudioController.Play("Failed");
            return;
        }

		AudioController.Play("Btn_Forward");
		// Each case moves to the next slot, shows its parts, reports step numbers 1 to 5 with the
		// last equipped part and the swap count, and updates the instruction label.
		switch (currentPart) {
		case GarageFilter.Head:
			currentPart = GarageFilter.Torso;
			DisplayParts(availableParts[currentPart]);
			Singleton<FlurryController>.Instance.TutorialPartsStep(1, lastSwappedRobotPart.DataKey, swappingCounter);
			UpdateInstructions("CHOOSE A TORSO");
			break;
		case GarageFilter.Torso:
			currentPart = GarageFilter.LeftArms;
			DisplayParts(availableParts[currentPart]);
			Singleton<FlurryController>.Instance.TutorialPartsStep(2, lastSwappedRobotPart.DataKey, swappingCounter);
			UpdateInstructions("CHOOSE A LEFT ARM");
			break;
		case GarageFilter.LeftArms:
			currentPart = GarageFilter.RightArms;
			DisplayParts(availableParts[currentPart]);
			Singleton<FlurryController>.Instance.TutorialPartsStep(3, lastSwappedRobotPart.DataKey, swappingCounter);
			UpdateInstructions("CHOOSE A RIGHT ARM");
			break;
		case GarageFilter.RightArms:
			currentPart = GarageFilter.Legs;
			DisplayParts(availableParts[currentPart]);
			Singleton<FlurryController>.Instance.TutorialPartsStep(4, lastSwappedRobotPart.DataKey, swappingCounter);
			UpdateInstructions("CHOOSE LEGS");
			break;
		case GarageFilter.Legs:
			// With None set, later Continue presses fail the check above, so the popup is opened
			// once.
			currentPart = GarageFilter.None;
			Singleton<FlurryController>.Instance.TutorialPartsStep(5, lastSwappedRobotPart.DataKey, swappingCounter);
			ContinueTutorial();
			break;
		case GarageFilter.CircuitBoards:
			currentPart = GarageFilter.None;
			Singleton<FlurryController>.Instance.TutorialPartsStep(6, lastSwappedCircuitBoard.DataKey, swappingCounter);
			ContinueTutorial();
			break;
		default:
			break;
		}
		
		swappingCounter = 0;
	}
	
	/// <summary>
	/// Collects the DataKey of each slot that has a pick. The popup is told to transition from this
	/// view before it is shown.
	/// </summary>
	void ContinueTutorial()
	{
		List<string> partList = new List<string>();
		foreach (KeyValuePair<GarageFilter, RobotPartData> robotPart in selectedRobotParts) 
		{
			partList.Add(robotPart.Value.robotPartInfoDTO.DataKey);			
		}
		
		confirmPopup.transitioningViewController = this;
		confirmPopup.Show(partList);
	}
	
	/// <summary>
	/// Matching ignores case, so "Arm_Left" gives LeftArms. Any other string gives None, and a null
	/// type throws.
	/// </summary>
	internal static GarageFilter GetGarageFilterForType(string partType)
	{
		switch(partType.ToLower())
		{
		case "head":
			return GarageFilter.Head;
		case "torso":
			return GarageFilter.Torso;
		case "legs":
			return GarageFilter.Legs;
		case "arm_left":
			return GarageFilter.LeftArms;
		case "arm_right":
			return GarageFilter.RightArms;
		}
		return GarageFilter.None;
	}
}
