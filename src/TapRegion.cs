using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The body regions of the robot on screen, as polygons in transformed viewport space (-1 to 1).
/// A region is magnetized when the part worn there is tuned for the song being danced.
/// </summary>
public class TapRegion : MonoBehaviour
{
	public static TapRegion Instance;

	public List<TapRegionPolygon> tapRegionPolygons = new List<TapRegionPolygon>();

	// How long a tapped region's highlight stays on.
	public float tapHitTime = 0.2f;

	[Serializable]
	public class TapRegionPolygon
	{
		public RegionType tapRegionType;
		public Vector2[] vertices;
		// Optional highlight shown when the region is tapped.
		public GameObject tapHighlight;
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The first region containing the position, or null.
	/// </summary>
	public TapRegionPolygon GetRegionContainingPosition(Vector2 position)
	{
		foreach (TapRegionPolygon polygon in tapRegionPolygons)
		{
			if (InputUtils.IsPointInPolygon(polygon.vertices, position))
			{
				return polygon;
			}
		}
		return null;
	}

	public bool IsMagnetized(Vector2 position)
	{
		TapRegionPolygon region = GetRegionContainingPosition(position);
		if (region == null)
		{
			return false;
		}

		// There is no configuration in the dance editor.
		RobotAffinityConfiguration affinityConfig = Singleton<GameParameters>.Instance.User.GetCurrentRobotAffinityConfiguration();
		if (affinityConfig == null)
		{
			return false;
		}

		// The arms cross over as in DanceScores: the right arm region is the robot's left arm.
		PartAffinity affinity = null;
		switch (region.tapRegionType)
		{
			case RegionType.Head:
				affinity = affinityConfig.Head;
				break;
			case RegionType.Torso:
				affinity = affinityConfig.Torso;
				break;
			case RegionType.RightArm:
				affinity = affinityConfig.ArmLeft;
				break;
			case RegionType.LeftArm:
				affinity = affinityConfig.ArmRight;
				break;
			case RegionType.LeftLeg:
			case RegionType.RightLeg:
				affinity = affinityConfig.Legs;
				break;
		}
		return affinity.Affintys.Contains(Dance.ActiveDance.danceInfoDTO.AffinityType);
	}

	public void TapRegionTapHit(TapRegionPolygon region)
	{
		if (region.tapHighlight != null)
		{
			StartCoroutine(ShowTapHighlight(region.tapHighlight));
		}
	}

	private IEnumerator ShowTapHighlight(GameObject highlight)
	{
		highlight.SetActive(true);
		yield return new WaitForSeconds(tapHitTime);
		highlight.SetActive(false);
	}
}
