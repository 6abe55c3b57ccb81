using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RocketRacer.Game;
using RocketRacer.GameFiles;
using RocketRacer.GameScreens;
using RocketRacer.Graphics;
using RocketRacer.Helpers;
using RocketRacer.Sounds;

namespace RocketRacer
{
	/// <summary>
	/// The game window. Holds the shared menu content, the levels and the asteroid manager, and
	/// runs the topmost game screen each frame.
	/// </summary>
	public class RocketRacerForm : GameForm
	{
		public Texture missionsScreenTexture;
		public Texture missionButtonsTexture;
		public Texture mainMenuTexture;
		public Texture inGameTexture;
		public TextureFont textureFont;
		public Sample menuHighlight;
		public Sample menuClick;
		public Music music;
		public EffectManager effectManager;
		public Level[] levels;
		public GameAsteroidManager asteroidManager;
		public bool wasMouseButtonPressedLastFrame = false;

		// Menu button size at 1024x768; the source cells in mainMenuTexture are 300x100.
		const int ButtonWidth = 165;
		const int ButtonHeight = 55;

		List<IGameScreen> gameScreens = new List<IGameScreen>();
		Point mousePos = new Point();
		Point lastMousePos = new Point();

		private static bool inGame = false;
		/// <summary>
		/// True while a mission runs.
		/// </summary>
		public static bool InGame
		{
			get { return inGame; }
			set { inGame = value; }
		}

		public RocketRacerForm()
		{
			missionsScreenTexture = new Texture("MissionsScreen.dds");
			missionButtonsTexture = new Texture("MissionButtons.dds");
			mainMenuTexture = new Texture("MainMenu.dds");
			inGameTexture = new Texture("InGame.dds");
			textureFont = new TextureFont("BigNumbers.dds");
			menuHighlight = new Sample("MenuHighlight.wav");
			menuClick = new Sample("MenuClick.wav");
			music = new Music();
			effectManager = new EffectManager();

			// Levels are played in file name order (01.xml, 02.xml, ...).
			string[] levelFiles = new string[0];
			if (Directory.Exists(Directories.LevelsDirectory))
				levelFiles = Directory.GetFiles(Directories.LevelsDirectory, "*.xml");
			Array.Sort(levelFiles, StringComparer.OrdinalIgnoreCase);
			levels = new Level[levelFiles.Length];
			for (int i = 0; i < levelFiles.Length; i++)
				levels[i] = LevelFile.Load(levelFiles[i]);

			asteroidManager = new GameAsteroidManager(levels.Length > 0 ? levels[0] : null);

			AddGameScreen(new MissionSelection());
		}

		/// <summary>
		/// Moves the system cursor to a point given in client coordinates.
		/// </summary>
		public Point DynamicMousePosition
		{
			set { Cursor.Position = PointToScreen(value); }
		}

		public bool MouseInBox(Rectangle rect)
		{
			return rect.Contains(mousePos);
		}

		public bool MouseWasNotInRectLastFrame(Rectangle rect)
		{
			return !rect.Contains(lastMousePos);
		}

		/// <summary>
		/// Draws a menu button (hovered look when the mouse is over it) and returns true on the
		/// frame it is clicked.
		/// </summary>
		public bool RenderMenuButton(MenuButton button, Point pos)
		{
			float sx = GraphicForm.Resolution.Width / 1024f;
			float sy = GraphicForm.Resolution.Height / 768f;
			Rectangle rect = new Rectangle((int)(pos.X * sx), (int)(pos.Y * sy),
				(int)(ButtonWidth * sx), (int)(ButtonHeight * sy));
			bool inRect = MouseInBox(rect);
			mainMenuTexture.RenderOnScreen(rect, new Rectangle(inRect ? 300 : 0, (int)button * 100, 300, 100));

			if (inRect && GameForm.Mouse.LeftButtonPressed && !wasMouseButtonPressedLastFrame)
			{
				menuClick.Play(0.95f);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The new screen runs from the next frame on, on top of the others.
		/// </summary>
		public void AddGameScreen(IGameScreen newGameScreen)
		{
			gameScreens.Add(newGameScreen);
		}

		public static float DegToRad(float degrees)
		{
			return degrees * (float)Math.PI / 180f;
		}

		protected override void Render()
		{
			lastMousePos = mousePos;
			mousePos = PointToClient(Cursor.Position);

			if (gameScreens.Count > 0)
			{
				IGameScreen screen = gameScreens[gameScreens.Count - 1];
				screen.Run(this);
				if (screen.Quit)
					gameScreens.Remove(screen);
			}

			wasMouseButtonPressedLastFrame = GameForm.Mouse.LeftButtonPressed;

			// No screen left: the game ends.
			if (gameScreens.Count == 0)
				Close();
		}
	}
}
