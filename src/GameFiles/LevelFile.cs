/*
 * Builds a Level from an XML file whose root element gives Description, Width and Length, and
 * whose child elements Asteroid, Item and Gate each become one object placed by their Column, Row
 * and Height. Every numeric attribute goes through GetNumber, so a missing attribute takes its
 * default while a malformed one throws.
 */
using System;
using System.Globalization;
using System.Xml;
using Microsoft.DirectX;
using RocketRacer.Game;
using RocketRacer.Game.Gates;
using RocketRacer.Game.Items;

namespace RocketRacer.GameFiles
{
	/// <summary>
	/// Reads a level from its XML file (Content/Levels/NN.xml).
	/// </summary>
	public static class LevelFile
	{
		public static Level Load(string filename)
		{
			XmlDocument document = new XmlDocument();
			document.Load(filename);
			XmlElement root = document.DocumentElement;
			// A missing Width or Length gives 9 columns by 40 rows, which makes TargetPosition z =
			// 40 * 200 = 8000.
			Level level = new Level(root.GetAttribute("Description"),
				(int)GetNumber(root, "Width", 9), (int)GetNumber(root, "Length", 40));
			foreach (XmlNode node in root.ChildNodes)
			{
				// Comments and whitespace text nodes are not elements and are skipped, as is any
				// element name not matched below once its position is computed.
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;
				// Column is centred by Level.GetPosition: in a 9 wide level, Column 0, Row 3 gives
				// x = (0 - 4) * 200 = -800 and z = 600.
				Vector3 position = level.GetPosition(GetNumber(element, "Column", 0),
					GetNumber(element, "Row", 0), GetNumber(element, "Height", 0));
				// Size is in sectors and halved into a radius: Size 1 gives 100 units, Size 3
				// gives 300.
				if (element.Name == "Asteroid")
					level.asteroids.Add(new Asteroid(position,
						GetNumber(element, "Size", 1) * Level.SectorSize / 2));
				else if (element.Name == "Item")
				{
					// Enum.Parse throws for a missing or unknown Type, which aborts the whole
					// load; the parsed value also indexes the items array.
					ItemType itemType = (ItemType)Enum.Parse(typeof(ItemType), element.GetAttribute("Type"));
					Item item = Item.CreateItem(itemType);
					item.Position = position;
					level.items[(int)itemType].Add(item);
				}
				else if (element.Name == "Gate")
				{
					GateType gateType = (GateType)Enum.Parse(typeof(GateType), element.GetAttribute("Type"));
					// The final gate is placed by the game itself
					if ((int)gateType >= level.gates.Length)
						continue;
					Gate gate;
					if (gateType == GateType.ArcadeGate02)
						gate = new GateArcade02((int)gateType, position);
					else if (gateType == GateType.KeyGate02)
						gate = new GateKey02((int)gateType, position);
					else
					{
						gate = new Gate(gateType);
						gate.Position = position;
					}
					// Unlike asteroids, gate Size is not halved: Size 1 gives a 200 unit passing
					// radius.
					gate.Size = GetNumber(element, "Size", 1) * Level.SectorSize;
					gate.TimeBonusInSec = (int)GetNumber(element, "TimeBonus", 0);
					gate.ID = element.GetAttribute("ID");
					gate.LinkID = element.GetAttribute("LinkID");
					level.gates[(int)gateType].Add(gate);
				}
			}
			return level;
		}

		/// <summary>
		/// Number attribute (invariant culture), or the default when it is missing or empty.
		/// </summary>
		static float GetNumber(XmlElement element, string name, float defaultValue)
		{
			string text = element.GetAttribute(name);
			if (text.Length == 0)
				return defaultValue;
			// Invariant culture keeps "1.5" parsing the same on systems that use a decimal comma.
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
