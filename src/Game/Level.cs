using System.Collections.Generic;
using Microsoft.DirectX;
using RocketRacer.Game.Items;
using RocketRacer.Game.Gates;

namespace RocketRacer.Game
{
	/// <summary>
	/// A level: description, size in sectors, asteroids, items (by ItemType) and gates (by GateType).
	/// </summary>
	public class Level
	{
		public const float SectorSize = 200f;

		/// <summary>
		/// Set by the mission selection for the level being flown.
		/// </summary>
		public static int currentLevelNumber = 0;
		public static int currentLevelWidth = 0;
		public static int currentLevelHeight = 0;

		public List<Item>[] items = new List<Item>[8];
		public List<Gate>[] gates = new List<Gate>[10];
		public List<Asteroid> asteroids = new List<Asteroid>();

		string description;
		int width;
		int length;

		public Level(string setDescription, int setWidth, int setLength)
		{
			description = setDescription;
			width = setWidth;
			length = setLength;
			for (int i = 0; i < items.Length; i++)
				items[i] = new List<Item>();
			for (int i = 0; i < gates.Length; i++)
				gates[i] = new List<Gate>();
		}

		public string Description
		{
			get { return description; }
		}

		public int Width
		{
			get { return width; }
		}

		/// <summary>
		/// Number of rows (sectors along Z).
		/// </summary>
		public int Length
		{
			get { return length; }
		}

		/// <summary>
		/// End of the level, where the final gate stands.
		/// </summary>
		public Vector3 TargetPosition
		{
			get { return new Vector3(0, 0, length * SectorSize); }
		}

		/// <summary>
		/// World position of a sector; column (Width - 1) / 2 is the centre line, x = 0.
		/// </summary>
		public Vector3 GetPosition(float column, float row, float height)
		{
			return new Vector3((column - (width - 1) / 2f) * SectorSize,
				height * SectorSize, row * SectorSize);
		}
	}
}
