/*
 * Draws the mission selection screen: fifteen level tiles in a 5×3 grid over a background, laid
 * out in 1024×768 units and scaled to the current resolution. Each Run call reloads the
 * completed-level setting when there is input or a refresh request. It moves the cursor by gamepad
 * stick, draws each tile as unlocked, locked or unavailable, and plays a sound when the cursor
 * enters an unlocked tile. Clicking an unlocked tile that has a level sets the static
 * current-level fields and adds a new Mission screen to the form. Back or Escape sets the quit
 * flag, and number or letter keys move the mouse to a tile.
 */
using System;
using System.Windows.Forms;

using RocketRacer.Game;
using RocketRacer.Graphics;
using Microsoft.DirectX.DirectInput;

using System.Drawing;
using RocketRacer.Input;

namespace RocketRacer.GameScreens
{
	internal class MissionSelection : IGameScreen
	{
		public MissionSelection()
		{
			// Font size scales with window width but never drops below 14: at 1024 wide it is 28,
			// and at 800 wide it is 28*800/1024 = 21 with integer division.
			bigFont = new RocketRacer.Graphics.Font("Verdana", Math.Max(14, 28 * GraphicForm.Resolution.Width / 1024));

            completedLevel = Properties.Settings.Default.CompletedLevel;
			
			for (int i = 0; i < this.missionPositions.Length; i++)
			{
				missionPositions[i] = new System.Drawing.Point();
			}
		}
		/// <summary>
		/// Moves the system cursor to the centre of the tile picked by gamepad, which is needed
		/// because gamepad A only starts a mission while the mouse is inside a tile. Nothing
		/// happens until both indices are nonnegative. Example at 1024×768: column 1, row 0 gives a
		/// corner of (257,110) and the cursor lands at (332,185).
		/// </summary>
		private void SelectLevelCursorForXInput()
		{
			System.Drawing.Size resolution = GraphicForm.Resolution;
			float sx = resolution.Width / 1024f;
			float sy = GraphicForm.Resolution.Height / 768f;

			int sep = 30;

			if (XInputLevelSelectionX >= 0 && XInputLevelSelectionY >= 0)
			{
				int x = (int)(77f * sx) + XInputLevelSelectionX * ((int)(150f * sx) + sep);
				int y = (int)(110f * sy) + XInputLevelSelectionY * ((int)(150f * sy) + sep);

				System.Windows.Forms.Cursor.Position = new System.Drawing.Point(x + (int)((150f * sx) / 2), y + (int)((150f * sy) / 2));
			}
		}

		public void Run(RocketRacerForm form)
		{
			// Any click, confirm or back input, or the static refresh flag, rereads the saved
			// completed level, so a changed setting appears without building a new screen.
			if (GameForm.Mouse.LeftButtonPressed || GameForm.Keyboard.SpaceJustPressed || GameForm.Keyboard.Escape || XInput.AButtonNowPressed || XInput.BackButton || XInput.BButton || updateMissionSelection)
			{
                completedLevel = Properties.Settings.Default.CompletedLevel;
				updateMissionSelection = false;
			}

			GraphicForm.EnableAlphaBlending();

			form.missionsScreenTexture.RenderOnScreen(new Rectangle(0, 0, GraphicForm.Resolution.Width, GraphicForm.Resolution.Height), new Rectangle(0, 0, 1024, 768));

			// Only the frame in which the stick first enters a direction counts, so holding it
			// moves one step. Columns wrap over 0..4 and rows over 0..2; from the starting -1,
			// Right gives column 0 and Left gives column 4.
			if (XInput.Joystick == XInput.JoystickDir.Right && XInput.JoystickLastFrame != XInput.JoystickDir.Right)
			{
				XInputLevelSelectionX = ++XInputLevelSelectionX % 5;
				this.SelectLevelCursorForXInput();
			}
			else if (XInput.Joystick == XInput.JoystickDir.Left && XInput.JoystickLastFrame != XInput.JoystickDir.Left)
			{
				if (XInputLevelSelectionX <= 0)
				{
					XInputLevelSelectionX = 5;
				}

				--XInputLevelSelectionX;
				this.SelectLevelCursorForXInput();
			}
			else if (XInput.Joystick == XInput.JoystickDir.Up && XInput.JoystickLastFrame != XInput.JoystickDir.Up)
			{
				if (XInputLevelSelectionY <= 0)
				{
					// From row 0 or the unset -1, Up wraps to row 2.
					XInputLevelSelectionY = 3;
				}

				--XInputLevelSelectionY;
				this.SelectLevelCursorForXInput();
			}
			else if (XInput.Joystick == XInput.JoystickDir.Down && XInput.JoystickLastFrame != XInput.JoystickDir.Down)
			{
				XInputLevelSelectionY = ++XInputLevelSelectionY % 3;
				this.SelectLevelCursorForXInput();
			}


			System.Drawing.Size resolution = GraphicForm.Resolution;
			float sx = resolution.Width / 1024f;
			float sy = GraphicForm.Resolution.Height / 768f;

			int sep = 30;
			int sepy = 30;


			int linearEntryxData = 0;

			int linearEntryyData = 0;

			int x = 0;
			int y = 0;
			for (int linearEntry = 0; linearEntry < LevelCount; linearEntry++)
			{
				RocketRacer.Game.Level level = linearEntry < form.levels.Length ? form.levels[linearEntry] : null;

				// The column counter restarts every five entries. Column 0 multiplies its step by
				// zero, so sep has no effect there. Entry 7 at 1024 wide sits in column 2 at x =
				// 77 + 2*180 = 437.
				if (linearEntry % 5 == 0)
				{
					linearEntryxData = 0;
					sep = 0;
				}
				else
				{
					linearEntryxData++;
					sep = 30;
				}

				x = (int)(77f * sx) + linearEntryxData * (int)((150 + sep) * sx);

				// The row changes only at entries 0, 5 and 10; other entries keep the row and sepy
				// from the previous pass. Row 1 lies at y = 110 + 180 = 290 at 768 high.
				if (linearEntry == 0)
				{
					linearEntryyData = 0;
					sepy = 0;
				}
				else if (linearEntry == 5)
				{
					linearEntryyData = 1;
					sepy = 30;
				}
				else if (linearEntry == 10)
				{
					linearEntryyData = 2;
					sepy = 30;
				}

				y = (int)(110f * sy) + linearEntryyData * (int)((150 + sepy) * sy);

				Rectangle rect = new Rectangle(x, y, (int)(149 * sx), (int)(149 * sy));


				bool inRect = form.MouseInBox(rect);
				// A tile is unlocked when its zero-based index is at most completedLevel, so a
				// value of 0 opens only the first tile.
				bool access = completedLevel >= linearEntry;
				if (access)
				{
					//
					//level unlocked
					//

					int categoryOffset = 0;
					// The button atlas holds two 150-pixel rows per grid row, plain and hovered,
					// which is why the offsets are 0, 2 and 4. Entry 6 under the mouse reads
					// source (150, 450).
					if (linearEntryyData == 0)
						categoryOffset = 0;
					if (linearEntryyData == 1)
						categoryOffset = 2;
					if (linearEntryyData == 2)
						categoryOffset = 4;

					form.missionButtonsTexture.RenderOnScreen(rect, new Rectangle(linearEntryxData * 150, categoryOffset * 150 + (inRect ? 150 : 0), 149, 149));
				}
				else
				{
					//
					//level has not been unlocked
					//
					form.missionButtonsTexture.RenderOnScreen(rect, new Rectangle(750, inRect ? 150 : 0, 149, 149));
				}


				Point pos = new Point(rect.X + (int)(67 * sx), rect.Y + (int)(45 * sy));
				form.textureFont.WriteBigNumberCentered(pos.X, pos.Y, linearEntry + 1);

				// The number's position is kept for the key jumps below and is rewritten every
				// frame.
				missionPositions[linearEntry] = pos;

				if (form.MouseInBox(rect))
				{
					if (level != null)
					{
						bigFont.WriteTextCentered((int)(512 * sx), (int)(76 * sy), level.Description);
					}
				}

				// Entries beyond form.levels get an overlay and can never start a mission.
				if (level == null)
				{
					form.mainMenuTexture.RenderOnScreen(rect, new Rectangle(861, 770, 154, 154));
				}

				if (form.MouseInBox(rect))
				{
					if (access)
					{
						if (form.MouseWasNotInRectLastFrame(rect))
						{
							form.menuHighlight.Play(0.5f);
						}
					}
				}

				if (form.MouseInBox(rect) && !quit)
				{
					if (access)
					{
						if (level != null)
						{
							// Starts are edge-triggered: the mouse button or gamepad A must be
							// down now and up last frame, so holding it does not start repeated
							// missions.
							if ((GameForm.Mouse.LeftButtonPressed && !form.wasMouseButtonPressedLastFrame) || (XInput.AButton && !XInput.WasAButtonPressedLastFrame))
							{
								form.menuClick.Play(0.95f);

								// The static level fields are set before the Mission is
								// constructed.
								RocketRacer.Game.Level.currentLevelNumber = linearEntry;
								RocketRacer.Game.Level.currentLevelWidth = level.Width;
								RocketRacer.Game.Level.currentLevelHeight = level.Length;

								currentMission = new Mission(level, form);
								form.AddGameScreen(currentMission);
							}
						}
					}
				}
			}
			// Returning here skips the key jumps for the quitting frame.
			if (form.RenderMenuButton(MenuButton.Back, new Point(736, 713)) || GameForm.Keyboard.EscapeJustPressed)
			{
				quit = true;
				return;
			}
			// Keys 1–9 and then A–F jump the mouse to the numbers of tiles 1–15. Only the first
			// held key in this order counts.
			if (GameForm.Keyboard.State[Key.D1])//stage 1
			{
				form.DynamicMousePosition = missionPositions[0];
			}
			else if (GameForm.Keyboard.State[Key.D2])//stage 2
			{
				form.DynamicMousePosition = missionPositions[1];
			}
			else if (GameForm.Keyboard.State[Key.D3])//stage 3
			{
				form.DynamicMousePosition = missionPositions[2];
			}
			else if (GameForm.Keyboard.State[Key.D4])//stage 4
			{
				form.DynamicMousePosition = missionPositions[3];
			}
			else if (GameForm.Keyboard.State[Key.D5])//stage 5
			{
				form.DynamicMousePosition = missionPositions[4];
			}
			else if (GameForm.Keyboard.State[Key.D6])//stage 6
			{
				form.DynamicMousePosition = missionPositions[5];
			}
			else if (GameForm.Keyboard.State[Key.D7])//stage 7
			{
				form.DynamicMousePosition = missionPositions[6];
			}
			else if (GameForm.Keyboard.State[Key.D8])//stage 8
			{
				form.DynamicMousePosition = missionPositions[7];
			}
			else if (GameForm.Keyboard.State[Key.D9])//stage 9
			{
				form.DynamicMousePosition = missionPositions[8];
			}
			else if (GameForm.Keyboard.State[Key.A])//stage 10
			{
				form.DynamicMousePosition = missionPositions[9];
			}
			else if (GameForm.Keyboard.State[Key.B])//stage 11
			{
				form.DynamicMousePosition = missionPositions[10];
			}
			else if (GameForm.Keyboard.State[Key.C])//stage 12
			{
				form.DynamicMousePosition = missionPositions[11];
			}
			else if (GameForm.Keyboard.State[Key.D])//stage 13
			{
				form.DynamicMousePosition = missionPositions[12];
			}
			else if (GameForm.Keyboard.State[Key.E])//stage 14
			{
				form.DynamicMousePosition = missionPositions[13];
			}
			else if (GameForm.Keyboard.State[Key.F])//stage 15
			{
				form.DynamicMousePosition = missionPositions[14];
			}
		}

		/// <summary>
		/// Sets the grid size and the array length; the layout code switches rows at entries 5 and
		/// 10, so it relies on 15 entries.
		/// </summary>
		public const int LevelCount = 15;
        private RocketRacer.Graphics.Font bigFont;
        private int completedLevel = 0;
		/// <summary>
		/// The value -1 means no gamepad selection has been made yet.
		/// </summary>
		private int XInputLevelSelectionX = -1;
		private int XInputLevelSelectionY = -1;
		private System.Drawing.Point[] missionPositions = new System.Drawing.Point[LevelCount];

		private bool quit;
		public string Name
		{
			get
			{
				return "Mission selection";
			}
		}

		public bool Quit
		{
			get
			{
				return quit;
			}
		}

		/// <summary>
		/// Static and shared by all selection screens; it holds the mission started most recently.
		/// </summary>
		static private Mission currentMission = null;
		public static Mission CurrentMission
		{
			get { return currentMission; }
			set { currentMission = value; }
		}
		/// <summary>
		/// Starts true so the first Run reloads progress; Run clears it after reloading.
		/// </summary>
		public static bool updateMissionSelection = true;
	}
}
