using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The assembled robot. It holds one part object per slot, named after the part, each built from
/// that slot's model.
/// </summary>
public class Robot : MonoBehaviour
{
	// Slot order everywhere: 0 legs, 1 torso, 2 left arm, 3 right arm, 4 head.
	public static string[] PartTypeNames = new string[] { "legs", "torso", "arm_left", "arm_right", "head" };

	// Names of the part objects under the robot, as SetPartEmissiveColor receives them.
	public static string[] PartNodeNames = new string[] { "Legs", "Torso", "Arm_Left", "Arm_Right", "Head" };

	public RobotConstructorUtil.Configuration configuration;

	/// <summary>
	/// The animation the robot plays when a part of the given lowercase type is put on, for
	/// example "equip_arm_left".
	/// </summary>
	public static string GetEquipAnimation(string partType)
	{
		return "equip_" + partType.ToLower();
	}

	/// <summary>
	/// Plays the animation on every part; with a fade length the parts blend into it.
	/// </summary>
	public void Play(string animationName, float fadeLength = 0f)
	{
		foreach (Animator animator in GetComponentsInChildren<Animator>(true))
		{
			if (fadeLength > 0f)
			{
				animator.CrossFade(animationName, fadeLength);
			}
			else
			{
				animator.Play(animationName);
			}
		}
	}

	public void SetPartEmissiveColor(string partName, Color color)
	{
		Transform part = transform.FindChild(partName);
		foreach (Renderer partRenderer in part.GetComponentsInChildren<Renderer>(true))
		{
			partRenderer.material.SetColor("_Emission", color);
		}
	}

	/// <summary>
	/// The anchors named "ParticlePoint..." on the part of the given lowercase type; the part
	/// itself when it has none, so there is always at least one.
	/// </summary>
	public List<GameObject> GetParticlePoint(string partType)
	{
		Transform part = GetPart(partType);

		List<GameObject> points = new List<GameObject>();
		foreach (Transform child in part.GetComponentsInChildren<Transform>(true))
		{
			if (child.name.StartsWith("ParticlePoint"))
			{
				points.Add(child.gameObject);
			}
		}

		if (points.Count == 0)
		{
			points.Add(part.gameObject);
		}
		return points;
	}

	public Transform GetTorsoTransform()
	{
		return GetPart("torso");
	}

	private Transform GetPart(string partType)
	{
		int slot = Array.IndexOf(PartTypeNames, partType.ToLower());
		return transform.FindChild(PartNodeNames[slot]);
	}
}
