/*
 * Runs one level as a game screen: the constructor resets the player and points the shared
 * asteroid manager and GateManager at the level, then each Run call steers, moves the camera,
 * renders and updates the game, and draws the overlays. Help texts and gate time labels live in
 * static fields so other classes can add to them through the static methods without a Mission
 * reference. Leave ends the screen by setting Quit and stopping the looping sounds.
 */
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.DirectInput;
using RocketRacer.Game;
using RocketRacer.Game.Gates;
using RocketRacer.Game.Items;
using RocketRacer.Game.IngameMessage;
using RocketRacer.Graphics;
using RocketRacer.Helpers;
using RocketRacer.Input;
using RocketRacer.Properties;
using Font = RocketRacer.Graphics.Font;

namespace RocketRacer.GameScreens
{
	/// <summary>
	/// Flies one level: steering, the game logic and the HUD, until the player leaves.
	/// </summary>
	public class Mission : IGameScreen
	{
		/// <summary>
		/// Lines of the help text sheet RocketRacerHelpTexts1.dds, in order.
		/// </summary>
		public enum RocketRacerHelpTexts1
		{
			/// <summary>
			/// The enum value is the line on the sheet, so it sets the source strip at y = value *
			/// 32 (OrangeKey, 7, reads y 224 to 256); the order must match the texture.
			/// </summary>
			Health,
			Gravitron,
			Speed,
			Shield,
			ExtraLife,
			YellowKey,
			BlueKey,
			OrangeKey
		}

		/// <summary>
		/// Lines of the help text sheet RocketRacerHelpTexts2.dds, in order.
		/// </summary>
		public enum RocketRacerHelpTexts2
		{
			/// <summary>
			/// Same mapping on the second sheet: WarningEnergyLow, 3, is the strip at y 96.
			/// </summary>
			TimeBonus,
			Faster,
			TimeRunsOut,
			WarningEnergyLow
		}

		private class GateTime
		{
			public int timeBonusInSec;
			public Point pos;
			public float alpha;

			public GateTime(int setTimeBonusInSec, Point setPos, float setAlpha)
			{
				timeBonusInSec = setTimeBonusInSec;
				pos = setPos;
				alpha = setAlpha;
			}
		}

		/// <summary>
		/// Static, so they outlive a mission; the constructor clears them so nothing from the
		/// previous level carries over.
		/// </summary>
		static HelpTextQueue helpTexts = new HelpTextQueue();
		static List<GateTime> gateTimes = new List<GateTime>();

		Texture[] helpTextSheets;
		Font font;
		bool quit = false;

		public Mission(Level setLevel, RocketRacerForm form)
		{
			Player.Reset(setLevel.Description);
			Player.playTimeInSeconds = Player.MaxPlayTime;
			// Setting CurrentLevel copies the level's asteroids into the manager, so drift and
			// collisions in this run leave the loaded Level untouched.
			form.asteroidManager.CurrentLevel = setLevel;
			form.asteroidManager.CurrentMission = this;
			GateManager.asteroidManager = form.asteroidManager;
			form.effectManager.KillAllEffects();
			helpTexts.Clear();
			gateTimes.Clear();

			// Start of the level, facing the target.
			GraphicForm.ViewMatrix = Matrix.LookAtLH(new Vector3(0, 0, 0), setLevel.TargetPosition, new Vector3(0, 1, 0));

			helpTextSheets = new Texture[] {
				new Texture("RocketRacerHelpTexts1.dds"),
				new Texture("RocketRacerHelpTexts2.dds") };
			font = new Font("Verdana", 20);

			RocketRacerForm.InGame = true;
			form.music.StartGameMusic();
		}

		public static void AddGameText(RocketRacerHelpTexts1 text)
		{
			helpTexts.Add(1, (int)text);
		}

		public static void AddGameText(RocketRacerHelpTexts2 text)
		{
			helpTexts.Add(2, (int)text);
		}

		/// <summary>
		/// Collects a gate time label for this frame (GameAsteroidManager.Render calls it).
		/// </summary>
		public static void AddGateTime(int timeBonusInSec, Point screenPos, float alpha)
		{
			if (timeBonusInSec > 0)
				gateTimes.Add(new GateTime(timeBonusInSec, screenPos, alpha));
		}

		public string Name
		{
			get { return "Mission"; }
		}

		public bool Quit
		{
			get { return quit; }
		}

		public void Run(RocketRacerForm form)
		{
			// Escape is ignored after game over, where the result screen below takes Escape as its
			// own continue key.
			if (GameForm.Keyboard.EscapeJustPressed && !Player.GameOver)
			{
				Leave(form);
				return;
			}

			if (Player.CanControlRocket)
			{
				// Mouse right turns right, mouse down looks down.
				GraphicForm.ViewMatrix = GraphicForm.ViewMatrix *
					Matrix.RotationY(-GameForm.Mouse.XMovement * Player.RotationSpeedPerMouseMovement) *
					Matrix.RotationX(-GameForm.Mouse.YMovement * Player.RotationSpeedPerMouseMovement);

				// Speed changes by 0.5 per second of held key, scaled by the frame time so it does
				// not depend on frame rate.
				if (GameForm.Keyboard.State[Key.UpArrow] || GameForm.Keyboard.State[Key.W])
					Player.Speed += 0.5f * ElapsedTime.MoveFactorPerSecond;
				if (GameForm.Keyboard.State[Key.DownArrow] || GameForm.Keyboard.State[Key.S])
					Player.Speed -= 0.5f * ElapsedTime.MoveFactorPerSecond;
			}

			// Fly forward: the world moves toward the camera.
			GraphicForm.ViewMatrix = GraphicForm.ViewMatrix * Matrix.Translation(0, 0,
				-Player.Speed * Player.movementSpeedPerSecond * ElapsedTime.MoveFactorPerSecond);

			// Rendering comes before HandleGameLogic, so this frame's collision and gate checks
			// see asteroids already moved by their drift.
			form.asteroidManager.Render(form.inGameTexture, form.effectManager.LightEffectTexture);
			form.effectManager.HandleAllEffects();
			Player.HandleGameLogic(form.asteroidManager, form);

			if (Player.ShieldItemActive)
				EffectManager.ShowShieldEffect(1f);
			else
				EffectManager.StopShieldEffectSound();
			if (Player.activeItem != null && Player.activeItem.Type == (int)ItemType.Gravitron)
				EffectManager.PlayGravitronSound();
			else
				EffectManager.StopGravitronSound();

			form.asteroidManager.ShowHitDirectionEffect();

			// Distance to the target (the list was cleared by asteroidManager.Render).
			Vector3 target = form.asteroidManager.TargetPosition;
			if (!Player.GameOver && GraphicForm.IsInFrontOfCamera(target))
				GameAsteroidManager.AddDistanceToBeDisplayed(GraphicForm.Convert3DPointTo2D(target),
					(target - GraphicForm.CameraPos).Length(), 1f, GameAsteroidManager.ProductLogo.None);
			form.asteroidManager.ShowAllDistances(font);

			foreach (GateTime gateTime in gateTimes)
				font.WriteSmallTextCentered(gateTime.pos.X, gateTime.pos.Y, "+" + gateTime.timeBonusInSec, gateTime.alpha);
			// Labels are cleared after drawing, so each frame shows only the ones added during
			// that frame.
			gateTimes.Clear();

			helpTexts.Render(helpTextSheets);
			RenderHud();

			// After game over wait for the explosions, then show the result.
			if (Player.GameOver && Player.explosionTimeoutMs < 0 &&
				Player.explosionTimeoutMs2 < 0 && Player.explosionTimeoutMs3 < 0)
			{
				int x = GraphicForm.Resolution.Width / 2;
				int y = GraphicForm.Resolution.Height / 2;
				// The result appears only once all three explosion timers have gone below zero.
				font.WriteTextCentered(x, y - 60, Player.victory ? Texts.Victory : Texts.GameOver);
				font.WriteTextCentered(x, y, Texts.Score + ": " + Player.score);
				font.WriteTextCentered(x, y + 60, Texts.PressToContinue);

				if (GameForm.Mouse.LeftButtonNowPressed || GameForm.Keyboard.SpaceJustPressed ||
					GameForm.Keyboard.EscapeJustPressed || XInput.AButtonNowPressed)
					Leave(form);
			}
		}

		/// <summary>
		/// Time left and score top left, health and lives top right.
		/// </summary>
		void RenderHud()
		{
			int right = GraphicForm.Resolution.Width - 220;
			font.WriteText(20, 15, Texts.Time + ": " + Player.playTimeInSeconds);
			font.WriteText(20, 45, Texts.Score + ": " + Player.score);
			// Health is a fraction; the cast truncates, so 0.756 shows as 75%.
			font.WriteText(right, 15, Texts.Health + ": " + (int)(Player.health * 100f) + "%");
			font.WriteText(right, 45, Texts.Lives + ": " + Player.lifes);
		}

		void Leave(RocketRacerForm form)
		{
			quit = true;
			RocketRacerForm.InGame = false;
			form.asteroidManager.StopRocketMotorSound();
			EffectManager.StopShieldEffectSound();
			EffectManager.StopGravitronSound();
			// Signals the mission selection screen to update once this screen quits.
			MissionSelection.updateMissionSelection = true;
		}
	}
}
