using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds robots from their part models.
/// </summary>
public class RobotConstructorUtil : Singleton<RobotConstructorUtil>
{
	#region Configuration

	/// <summary>
	/// What a robot is built from, per slot in the order legs, torso, left arm, right arm, head:
	/// the part model, whether it shows damaged and whether it is hidden.
	/// </summary>
	public class Configuration
	{
		public string[] Models = new string[5];
		public bool[] Damaged = new bool[5];
		public bool[] Hide = new bool[5];
		public string CircuitBoardID;

		public Configuration()
		{
		}

		/// <summary>
		/// Every slot takes the same model.
		/// </summary>
		public Configuration(string model)
		{
			for (int i = 0; i < Models.Length; i++)
			{
				Models[i] = model;
			}
		}

		/// <summary>
		/// True when both build the same robot. The circuit board is shown apart from the robot, so
		/// it is not compared. A missing configuration is never identical.
		/// </summary>
		public static bool IsIdenticalConfiguration(Configuration a, Configuration b)
		{
			if (a == null || b == null)
			{
				return false;
			}

			return a.Models.SequenceEqual(b.Models) && a.Damaged.SequenceEqual(b.Damaged) && a.Hide.SequenceEqual(b.Hide);
		}
	}

	#endregion

	#region Building

	// Tint of a part shown damaged.
	private static readonly Color damagedColor = new Color(0.4f, 0.4f, 0.4f, 1.0f);

	/// <summary>
	/// Loads the five part models, one asset reference each (the owner of the robot releases them),
	/// and assembles the robot named name. The callback runs before the returned coroutine ends.
	/// With withController the robot also gets the RobotController that dances it.
	/// </summary>
	public Coroutine BuildRobot(string name, Configuration configuration, bool withController, Action<Robot> onBuilt)
	{
		return StartCoroutine(BuildRobotRoutine(name, configuration, withController, onBuilt));
	}

	/// <summary>
	/// Spawns one part's model on its own. The callback runs before the returned coroutine ends.
	/// </summary>
	public Coroutine SpawnRobotPart(RobotPartInfo part, Action<GameObject> onSpawned)
	{
		return SpawnModel(part.model, onSpawned);
	}

	public Coroutine SpawnRobotPart(RobotPartInfoDTO part, Action<GameObject> onSpawned)
	{
		return SpawnModel(part.AssetIdentifier, onSpawned);
	}

	private IEnumerator BuildRobotRoutine(string name, Configuration configuration, bool withController, Action<Robot> onBuilt)
	{
		GameObject robotObject = new GameObject(name);
		Robot robot = robotObject.AddComponent<Robot>();
		robot.configuration = configuration;

		for (int i = 0; i < configuration.Models.Length; i++)
		{
			GameObject part = null;
			yield return SpawnModel(configuration.Models[i], delegate(GameObject model)
			{
				part = model;
			});

			// Each slot's model sits under the robot as the part named for the slot, e.g. "Arm_Left".
			part.name = Robot.PartNodeNames[i];
			part.transform.parent = robotObject.transform;
			part.transform.localPosition = Vector3.zero;
			part.transform.localRotation = Quaternion.identity;
			part.SetActive(!configuration.Hide[i]);

			if (configuration.Damaged[i])
			{
				foreach (Renderer partRenderer in part.GetComponentsInChildren<Renderer>(true))
				{
					partRenderer.material.color = damagedColor;
				}
			}
		}

		if (withController)
		{
			robotObject.AddComponent<RobotController>().robot = robot;
		}

		onBuilt(robot);
	}

	/// <summary>
	/// Instantiates the model; a model that isn't there gives a blank placeholder object of that
	/// name, so the robot still has every part.
	/// </summary>
	private Coroutine SpawnModel(string model, Action<GameObject> onSpawned)
	{
		return Singleton<AssetBundles>.Instance.LoadAsset(model, "Robots/", true, delegate(UnityEngine.Object asset)
		{
			GameObject instance = null;
			if (asset != null)
			{
				instance = Instantiate(asset) as GameObject;
			}
			else
			{
				instance = new GameObject(model);
			}
			onSpawned(instance);
		});
	}

	#endregion
}
