using System.Windows.Forms;
using RocketRacer.Game;
using RocketRacer.Properties;
using Xunit;

namespace RocketRacer.Tests
{
	/// <summary>
	/// Jobs 4 to 6 as a player meets them: fly a mission from the selection to the end.
	/// </summary>
	public class MissionTests
	{
		[Fact]
		public void WinningAMissionUnlocksTheNextTile()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Frame(50);
				form.ClickAt(TestForm.Tile(1, 75, 75));
				Assert.True(RocketRacerForm.InGame);
				form.Key(Keys.Up, true);
				for (int i = 0; i < 400 && !Player.GameOver; i++)
					form.Frame(50);
				form.Key(Keys.Up, false);
				Assert.True(Player.victory);
				Assert.Equal(1, Settings.Default.CompletedLevel);
				// Three lives left give 12000; time and health add less than 2000
				Assert.True(Player.score >= 3 * 4000);
				form.ClickAt(TestForm.Tile(2, 75, 75));
				Assert.False(RocketRacerForm.InGame);
				form.ClickAt(TestForm.Tile(2, 75, 75));
				Assert.True(RocketRacerForm.InGame);
				Assert.Equal(form.levels[1].Description, Player.levelName);
			}
		}

		[Fact]
		public void EscapeLeavesAndGameOverWaitsForTheExplosions()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Frame(50);
				form.ClickAt(TestForm.Tile(1, 75, 75));
				form.Frames(3, 50);
				form.Key(Keys.Escape, true);
				form.Frame(50);
				form.Key(Keys.Escape, false);
				Assert.False(RocketRacerForm.InGame);
				// Back on the selection, which starts the mission again
				form.ClickAt(TestForm.Tile(1, 75, 75));
				Assert.True(RocketRacerForm.InGame);
				Player.lifes = 0;
				Player.SimpleKill();
				form.Frame(50);
				Assert.True(Player.GameOver);
				form.ClickAt(TestForm.Tile(1, 75, 75));
				Assert.True(RocketRacerForm.InGame);
				form.Frames(30, 100);
				form.ClickAt(TestForm.Tile(1, 75, 75));
				Assert.False(RocketRacerForm.InGame);
			}
		}
	}
}
