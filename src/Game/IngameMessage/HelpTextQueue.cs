using System.Collections.Generic;
using System.Drawing;
using RocketRacer.Graphics;
using RocketRacer.Helpers;

namespace RocketRacer.Game.IngameMessage
{
	/// <summary>
	/// Help text lines shown for a few seconds during a mission. Each line comes from one of the
	/// two help text sheets, where line i is the 32 pixel high strip at y = i * 32.
	/// </summary>
	public class HelpTextQueue
	{
		public const int LineHeight = 32;
		public const int ShowTimeMs = 3000;

		private class HelpText
		{
			public int sheet;
			public int line;
			public int timeLeftMs;

			public HelpText(int setSheet, int setLine)
			{
				sheet = setSheet;
				line = setLine;
				timeLeftMs = ShowTimeMs;
			}
		}

		List<HelpText> texts = new List<HelpText>();

		/// <summary>
		/// Queues a line of sheet 1 or 2. A line already queued is not added again, it is only
		/// shown for the full time again.
		/// </summary>
		public void Add(int sheet, int line)
		{
			foreach (HelpText text in texts)
			{
				if (text.sheet == sheet && text.line == line)
				{
					text.timeLeftMs = ShowTimeMs;
					return;
				}
			}
			texts.Add(new HelpText(sheet, line));
		}

		/// <summary>
		/// Draws the queued lines stacked below the screen centre and drops the expired ones.
		/// </summary>
		public void Render(Texture[] sheets)
		{
			int y = GraphicForm.Resolution.Height * 2 / 3;
			for (int i = texts.Count - 1; i >= 0; i--)
			{
				HelpText text = texts[i];
				Texture sheet = sheets[text.sheet - 1];
				sheet.RenderOnScreen(
					new Rectangle((GraphicForm.Resolution.Width - sheet.Width) / 2, y, sheet.Width, LineHeight),
					new Rectangle(0, text.line * LineHeight, sheet.Width, LineHeight));
				y += LineHeight;

				text.timeLeftMs -= ElapsedTime.MsLastFrame;
				if (text.timeLeftMs <= 0)
					texts.RemoveAt(i);
			}
		}

		public void Clear()
		{
			texts.Clear();
		}
	}
}
