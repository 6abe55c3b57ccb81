using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX;
using RocketRacer.Game;
using RocketRacer.GameScreens;
using RocketRacer.Graphics;
using RocketRacer.Helpers;
using RocketRacer.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RocketRacer.Tests
{
	/// <summary>
	/// The game window as the tests drive it: input through the window's own events, frames with a
	/// given frame time. Dispose puts back the saved progress, the trace and the pad.
	/// </summary>
	class TestForm : RocketRacerForm
	{
		static readonly string PadFile = Path.Combine(Path.GetTempPath(), "rocketracer_pad.txt");
		int savedCompletedLevel;
		bool restored = false;

		public TestForm(int completedLevel)
		{
			savedCompletedLevel = Settings.Default.CompletedLevel;
			Settings.Default.CompletedLevel = completedLevel;
			MissionSelection.updateMissionSelection = true;
			RocketRacerForm.InGame = false;
			Player.Reset("");
			Show();
			Application.DoEvents();
		}

		/// <summary>
		/// Top left of tile 1 to 15 at 1024x768, plus an offset.
		/// </summary>
		public static Point Tile(int number, int dx, int dy)
		{
			return new Point(77 + (number - 1) % 5 * 180 + dx, 110 + (number - 1) / 5 * 180 + dy);
		}

		public void Frame(int ms)
		{
			ElapsedTime.Update(ms);
			RenderFrame();
		}

		public void Frames(int count, int ms)
		{
			for (int i = 0; i < count; i++)
				Frame(ms);
		}

		public void Key(Keys key, bool down)
		{
			if (down)
				OnKeyDown(new KeyEventArgs(key));
			else
				OnKeyUp(new KeyEventArgs(key));
		}

		public void Button(bool down)
		{
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
			if (down)
				OnMouseDown(e);
			else
				OnMouseUp(e);
		}

		public void MoveTo(Point point)
		{
			Cursor.Position = PointToScreen(point);
		}

		/// <summary>
		/// Mouse into the point, a frame, button down, a frame, button up, a frame.
		/// </summary>
		public void ClickAt(Point point)
		{
			MoveTo(point);
			Frame(50);
			Button(true);
			Frame(50);
			Button(false);
			Frame(50);
		}

		/// <summary>
		/// Starts tracing into a new temporary file and returns its name.
		/// </summary>
		public string Trace()
		{
			string file = Path.GetTempFileName();
			Environment.SetEnvironmentVariable("ROCKETRACER_TRACE", file);
			return file;
		}

		public void Pad(int buttons, int thumbX, int thumbY)
		{
			File.WriteAllText(PadFile, buttons + " " + thumbX + " " + thumbY);
			Environment.SetEnvironmentVariable("ROCKETRACER_PAD", PadFile);
		}

		/// <summary>
		/// Puts a mission for the level in place without running its screen.
		/// </summary>
		public void Fly(int level)
		{
			new Mission(levels[level], this);
		}

		/// <summary>
		/// Runs the player's game logic alone, count times.
		/// </summary>
		public void Steps(int count, int ms)
		{
			for (int i = 0; i < count; i++)
			{
				ElapsedTime.Update(ms);
				Player.HandleGameLogic(asteroidManager, this);
			}
		}

		public static void CameraAt(float x, float y, float z)
		{
			GraphicForm.ViewMatrix = Matrix.Translation(-x, -y, -z);
		}

		protected override void Dispose(bool disposing)
		{
			if (!restored)
			{
				restored = true;
				Settings.Default.CompletedLevel = savedCompletedLevel;
				Settings.Default.Save();
				Environment.SetEnvironmentVariable("ROCKETRACER_TRACE", null);
				Environment.SetEnvironmentVariable("ROCKETRACER_PAD", null);
				File.Delete(PadFile);
			}
			base.Dispose(disposing);
		}
	}
}
