using System.Drawing;
using Microsoft.DirectX;
using RocketRacer.Graphics;
using RocketRacer.Helpers;

namespace RocketRacer.Game.Items
{
	/// <summary>
	/// An item in the level or held by the player. Once active it counts down from maxTime.
	/// </summary>
	public class Item
	{
		public const int DefaultMaxTime = 10000;

		/// <summary>
		/// Glow colour per ItemType: health, gravitron, speed, shield, extra life, keys 1 to 3.
		/// </summary>
		static readonly Color[] ItemColors = new Color[] {
			Color.Red, Color.Violet, Color.Yellow, Color.DeepSkyBlue, Color.LimeGreen,
			Color.Gold, Color.DodgerBlue, Color.Orange };

		public int time = DefaultMaxTime;
		public int maxTime = DefaultMaxTime;
		int type;
		Vector3 position;

		public Item(ItemType setType)
		{
			type = (int)setType;
		}

		public int Type
		{
			get { return type; }
		}

		public Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}

		public Color Color
		{
			get { return ItemColors[type]; }
		}

		/// <summary>
		/// Adds the item's effect in front of the camera on the first frame, then counts down.
		/// Returns true when the item has expired.
		/// </summary>
		public virtual bool Update(GameAsteroidManager asteroidManager)
		{
			if (time == maxTime)
			{
				Vector3 effectPos = GraphicForm.CameraPos + 850f * Vector3.TransformNormal(
					new Vector3(0, -0.01f, 1), GraphicForm.InverseViewMatrix);
				if (type == (int)ItemType.Gravitron)
					EffectManager.AddGravitronItem(effectPos);
				else if (type == (int)ItemType.Speed)
					EffectManager.AddStarItem(effectPos);
				else if (type == (int)ItemType.ExtraLife)
					EffectManager.AddExtraRocketItem(effectPos);
			}
			time -= ElapsedTime.MsLastFrame;
			return time <= 0;
		}

		public static Item CreateItem(ItemType type)
		{
			if (type == ItemType.Health)
				return new ItemHealth();
			return new Item(type);
		}
	}
}
