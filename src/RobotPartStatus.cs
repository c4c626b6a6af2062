using System.Collections;
using UnityEngine;

/// <summary>
/// The panel of one worn part on the part evolution screen: its name, level, XP and durability,
/// shown as before the dance and then counted up or down to the dance's result.
/// </summary>
public class RobotPartStatus : MonoBehaviour
{
	private const float animationDuration = 1.0f;

	public RobotPart robotPart;
	public RobotPartDanceResultReturnDTO robotPartResult;
	public bool finishedXPAnimation;

	private UILabel nameLabel;
	private UILabel levelLabel;
	private UILabel xpLabel;
	private UILabel durabilityLabel;

	public RobotPartInfoDTO oldRobotPartInfo
	{
		get { return GameParameters.Instance.GameInfo.GetRobotPartInfoDTOById(robotPartResult.OldRobotPartID); }
	}

	public bool IsBusted
	{
		get { return robotPartResult.OldDurability != 0 && robotPartResult.NewDurability == 0; }
	}

	public bool IsEvolved
	{
		get { return robotPartResult.OldRobotPartID != robotPartResult.NewRobotPartID; }
	}

	void Start()
	{
		// The panel's labels come with the screen's layout; ones it lacks are skipped.
		nameLabel = FindLabel("lbl_part_name");
		levelLabel = FindLabel("lbl_part_level");
		xpLabel = FindLabel("lbl_part_xp");
		durabilityLabel = FindLabel("lbl_part_durability");

		RobotPartInfoDTO partInfo = oldRobotPartInfo;
		if (partInfo != null)
		{
			SetLabel(nameLabel, partInfo.Name);
		}
		ShowValues(robotPartResult.OldLevel, robotPartResult.OldXP, robotPartResult.OldDurability);
	}

	public void AnimateNewValues()
	{
		finishedXPAnimation = false;
		StartCoroutine(AnimateValuesRoutine());
	}

	/// <summary>
	/// Shows a part again after it was repaired.
	/// </summary>
	public void UpdatePanel(RobotPart repairedPart)
	{
		robotPart = repairedPart;
		ShowValues(repairedPart.Level, repairedPart.XP, repairedPart.Durability);
	}

	private IEnumerator AnimateValuesRoutine()
	{
		float time = 0f;
		while (time < animationDuration)
		{
			time += Time.deltaTime;
			float progress = Mathf.Clamp01(time / animationDuration);

			int xp = (int)Mathf.Lerp(robotPartResult.OldXP, robotPartResult.NewXP, progress);
			int durability = (int)Mathf.Lerp(robotPartResult.OldDurability, robotPartResult.NewDurability, progress);
			ShowValues(robotPartResult.OldLevel, xp, durability);
			yield return null;
		}

		// The level changes once the XP has counted up.
		ShowValues(robotPartResult.NewLevel, robotPartResult.NewXP, robotPartResult.NewDurability);
		finishedXPAnimation = true;
	}

	private void ShowValues(int level, int xp, int durability)
	{
		SetLabel(levelLabel, "LV " + level);
		SetLabel(xpLabel, xp + " XP");
		SetLabel(durabilityLabel, durability.ToString());
	}

	private UILabel FindLabel(string labelName)
	{
		foreach (UILabel label in GetComponentsInChildren<UILabel>(true))
		{
			if (label.name == labelName)
			{
				return label;
			}
		}
		return null;
	}

	private static void SetLabel(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
