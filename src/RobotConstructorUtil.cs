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
}
