/*
 * Tests the mission selection screen by driving TestForm with real key and mouse events, rendered
 * frames and environment-variable hooks for a gamepad and a trace file. Each test then checks
 * InGame, the cursor position, trace lines or Player.levelName. Settings.Default.CompletedLevel
 * controls which tiles are unlocked and is set per test. Tile maps a tile number and an offset to
 * a client point.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RocketRacer.Game;
using RocketRacer.Properties;
using Xunit;

namespace RocketRacer.Tests
{
	/// <summary>
	/// Jobs 1 to 4: the game starts on the mission selection, which leaves by Escape and starts
	/// missions by mouse, keys and gamepad.
	/// </summary>
	public class SelectionTests
	{
		[Fact]
		public void StartsOnSelectionAndEscapeEndsTheGame()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Frames(3, 50);
				Assert.True(form.Created);
				Assert.False(RocketRacerForm.InGame);
				form.Key(Keys.Escape, true);
				form.Frame(50);
				Assert.False(form.Created);
			}
		}

		[Fact]
		public void ClickStartsOnlyUnlockedTilesWithALevel()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Frame(50);
				// Tile 2 is locked while CompletedLevel is 0, so the click starts nothing.
				form.ClickAt(TestForm.Tile(2, 75, 75));
				Assert.False(RocketRacerForm.InGame);
				// A click reads the progress again: tile 15 is unlocked now, but has no level
				Settings.Default.CompletedLevel = 14;
				form.ClickAt(TestForm.Tile(15, 75, 75));
				Assert.False(RocketRacerForm.InGame);
				Settings.Default.CompletedLevel = 0;
				// With progress back at 0, tile 1 is unlocked and has level 0.
				form.ClickAt(TestForm.Tile(1, 75, 75));
				Assert.True(RocketRacerForm.InGame);
				Assert.Equal(form.levels[0].Description, Player.levelName);
			}
		}

		[Fact]
		public void HoverShowsDescriptionAndPlaysHighlightOnce()
		{
			using (TestForm form = new TestForm(0))
			{
				// Parking the cursor outside every tile and rendering first means the hover on
				// tile 1 starts fresh once tracing begins.
				form.MoveTo(new Point(5, 5));
				form.Frame(50);
				string trace = form.Trace();
				form.MoveTo(TestForm.Tile(1, 75, 75));
				form.Frames(4, 50);
				string[] lines = File.ReadAllLines(trace);
				File.Delete(trace);
				Assert.Contains("text: " + form.levels[0].Description, lines);
				// Four frames on the same tile give only one highlight sound.
				Assert.Single(lines, "sound: MenuHighlight.wav");
			}
		}

		[Fact]
		public void NumberAndLetterKeysPutTheCursorOnTheirTile()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Frame(50);
				form.Key(Keys.D3, true);
				form.Frame(50);
				form.Key(Keys.D3, false);
				// Tile 3 with offset (67, 45) is (77 + 2·180 + 67, 110 + 45) = (504, 155).
				Assert.Equal(form.PointToScreen(TestForm.Tile(3, 67, 45)), Cursor.Position);
				form.Key(Keys.B, true);
				form.Frame(50);
				form.Key(Keys.B, false);
				// B lands on tile 11: (11 − 1) % 5 = 0 and (11 − 1) / 5 = 2, giving (144, 515).
				Assert.Equal(form.PointToScreen(TestForm.Tile(11, 67, 45)), Cursor.Position);
			}
		}

		[Fact]
		public void PadMovesTileByTileWrapsAndStartsWithA()
		{
			using (TestForm form = new TestForm(0))
			{
				// Returning to neutral between pushes makes each direction a new press.
				form.Pad(0, 0, 0);
				form.Frame(50);
				// Right, then down: column 0, row 0
				form.Pad(0, 32767, 0);
				form.Frame(50);
				form.Pad(0, 0, 0);
				form.Frame(50);
				form.Pad(0, 0, -32768);
				form.Frame(50);
				// Tile 1 with offset (75, 75) is (152, 185).
				Assert.Equal(form.PointToScreen(TestForm.Tile(1, 75, 75)), Cursor.Position);
				// Up from the first row wraps to the last
				form.Pad(0, 0, 0);
				form.Frame(50);
				form.Pad(0, 0, 32767);
				form.Frame(50);
				Assert.Equal(form.PointToScreen(TestForm.Tile(11, 75, 75)), Cursor.Position);
				form.Pad(0, 0, 0);
				form.Frame(50);
				form.Pad(0, 0, -32768);
				form.Frame(50);
				// After the wrap to tile 11, a further down push returns to tile 1. The button
				// value then starts that tile's mission, level 0.
				form.Pad(4096, 0, -32768);
				form.Frame(50);
				Assert.True(RocketRacerForm.InGame);
				Assert.Equal(form.levels[0].Description, Player.levelName);
			}
		}
	}
}
