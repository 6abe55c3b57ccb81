/*
 * Tests the in-flight rules of Player on the shipped levels. Each test builds a fresh TestForm and
 * places a mission with Fly. It then advances game time either through Steps, which runs only
 * Player.HandleGameLogic, or by calling collision, gate and render methods directly. Player,
 * ElapsedTime, the camera and the selected texture are static and shared by every test, so each
 * test sets the fields it depends on before acting.
 */
using Microsoft.DirectX;
using RocketRacer.Game;
using RocketRacer.Game.Bullets;
using RocketRacer.Game.Gates;
using RocketRacer.Game.Items;
using RocketRacer.Graphics;
using RocketRacer.Helpers;
using Xunit;

namespace RocketRacer.Tests
{
	/// <summary>
	/// The rules of a flight (job 5 and 9): Player.HandleGameLogic and what it calls, on the
	/// shipped levels. 0 First Flight, 1 Key Run, 2 Warp Zone.
	/// </summary>
	public class PlayerTests
	{
		[Fact]
		public void AfterALostLifeControlAndCountdownComeBack()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Fly(0);
				// Twelve 100 ms steps, 1.2 s of game time, must hand control to the rocket before
				// the kill; the assertion checks that precondition.
				form.Steps(12, 100);
				Assert.True(Player.CanControlRocket);
				Player.SimpleKill();
				form.Steps(1, 100);
				Assert.Equal(2, Player.lifes);
				Assert.False(Player.CanControlRocket);
				// The countdown is read here so a smaller value later shows it kept running once
				// control came back.
				int time = Player.playTimeInSeconds;
				// Thirty steps, 3 s, are enough for the explosion timeout to finish and reach -1.
				form.Steps(30, 100);
				Assert.Equal(-1, Player.explosionTimeoutMs);
				Assert.True(Player.CanControlRocket);
				Assert.True(Player.playTimeInSeconds < time);
			}
		}

		[Fact]
		public void SpeedItemAfterASpeedGatePlaysTheStarMusic()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Fly(0);
				Player.speedGateTimeout = Player.MaxSpeedGateTimeout;
				// Capped at 100 steps (10 s) so a timeout that never reaches zero fails the
				// assertion instead of looping forever.
				for (int i = 0; i < 100 && Player.speedGateTimeout > 0; i++)
					form.Steps(1, 100);
				Assert.Equal(0, Player.speedGateTimeout);
				Assert.True(form.music.IsPlayingGameMusic);
				Player.collectedItem = Item.CreateItem(ItemType.Speed);
				form.Button(true);
				// Mouse.Update sits between the press and the step so the logic step runs with the
				// press taken in.
				GameForm.Mouse.Update();
				form.Steps(1, 100);
				form.Button(false);
				Assert.Equal((int)ItemType.Speed, Player.activeItem.Type);
				Assert.False(form.music.IsPlayingGameMusic);
			}
		}

		[Fact]
		public void AsteroidsAndBulletsCostHealth()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Fly(0);
				form.Steps(12, 100);
				// Clearing the selection makes it a marker: with no hit yet, the effect must leave
				// it null.
				Texture.currentlySelectedTexture = null;
				form.asteroidManager.ShowHitDirectionEffect();
				Assert.Null(Texture.currentlySelectedTexture);
				form.asteroidManager.asteroids.Add(new Asteroid(new Vector3(0, 0, 100), 100));
				form.Steps(1, 100);
				Assert.True(Player.health > 0f && Player.health < 1f);
				// The hit direction is drawn
				form.asteroidManager.ShowHitDirectionEffect();
				Assert.NotNull(Texture.currentlySelectedTexture);

				// From full health one bullet leaves 0.8, so each bullet costs 0.2 here.
				Player.health = 1f;
				Player.HandleBullet(form.asteroidManager, new Bullet());
				Assert.Equal(0.8f, Player.health, 4);
				// At 0.1, a 0.2 hit ends at exactly 0 rather than -0.1, and it is recorded as
				// suicide.
				Player.health = 0.1f;
				Player.HandleBullet(form.asteroidManager, new Bullet());
				Assert.Equal(0f, Player.health);
				Assert.True(Player.diedThroughSuicide);
			}
		}

		[Fact]
		public void KeyGatesArcadeGatesAndBlackHolesKill()
		{
			using (TestForm form = new TestForm(0))
			{
				GameAsteroidManager manager = form.asteroidManager;
				form.Fly(1);
				Vector3 keyGate = manager.gates[(int)GateType.KeyGate01][0].Position;
				// Without key 0 the key gate blocks the rocket; once gotKey[0] is set it lets it
				// through.
				Assert.True(manager.PlayerGateCollision(manager, keyGate));
				Player.gotKey[0] = true;
				Assert.False(manager.PlayerGateCollision(manager, keyGate));

				form.Fly(2);
				// Arcade gates are open for the first half of a 4 s cycle, gate 01 starts 3999 ms in
				Vector3 arcadeGate = manager.gates[(int)GateType.ArcadeGate01][0].Position;
				// Moves to the start of a cycle. For example, with MsTotal 1000: (1000 + 3999) %
				// 4000 = 999, so the update is 3001 and MsTotal becomes 4001, where (4001 + 3999)
				// % 4000 = 0.
				ElapsedTime.Update(4000 - (ElapsedTime.MsTotal + 3999) % 4000);
				Assert.False(manager.PlayerGateCollision(manager, arcadeGate));
				// 2000 ms later the phase is in the closed half, so the gate blocks.
				ElapsedTime.Update(2000);
				Assert.True(manager.PlayerGateCollision(manager, arcadeGate));
				Vector3 blackHole = manager.gates[(int)GateType.BlackHole][0].Position;
				Assert.False(Player.diedThroughBlackHole);
				Assert.True(manager.PlayerGateCollision(manager, blackHole));
				Assert.True(Player.diedThroughBlackHole);
			}
		}

		[Fact]
		public void ItemsArePickedUpAndGatesGiveTimeOnce()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Fly(0);
				Player.health = 0.4f;
				// The health item is at row 10, the gate at row 20 (200 units a row)
				TestForm.CameraAt(0, 0, 1950);
				form.asteroidManager.Render(form.inGameTexture, form.effectManager.LightEffectTexture);
				// Health goes from 0.4 to 0.9, so the item adds 0.5.
				Assert.Equal(0.9f, Player.health, 4);
				Assert.Empty(form.asteroidManager.items[(int)ItemType.Health]);
				// The level still has its item, so the manager removed it only from its own copy.
				Assert.Single(form.levels[0].items[(int)ItemType.Health]);

				TestForm.CameraAt(0, 0, 4000);
				Player.playTimeInSeconds = 30;
				GateManager.Update();
				// The second Update at the same place adds nothing, so time rises only once, from
				// 30 to 35.
				GateManager.Update();
				Assert.Equal(35, Player.playTimeInSeconds);
			}
		}

		[Fact]
		public void WarpTunnelIsEnteredAtItsGatesNotThroughItsWall()
		{
			using (TestForm form = new TestForm(0))
			{
				form.Fly(2);
				form.Steps(16, 100);
				// Teleporter gates at rows 12 and 22: in at one, out at the other
				TestForm.CameraAt(0, 0, 2400);
				form.Steps(1, 100);
				Assert.True(Player.currentlyInTunnel);
				TestForm.CameraAt(0, 0, 4400);
				form.Steps(1, 100);
				// Off to the side at the tunnel's middle, the rocket is outside and keeps all
				// three lives.
				TestForm.CameraAt(400, 0, 3400);
				form.Steps(1, 100);
				Assert.False(Player.currentlyInTunnel);
				Assert.Equal(3, Player.lifes);
				// On the tunnel axis at its middle without entering at a gate, a life is lost.
				TestForm.CameraAt(0, 0, 3400);
				form.Steps(1, 100);
				Assert.Equal(2, Player.lifes);
			}
		}

		[Fact]
		public void LoadingALevelCopiesItAndLinksTheTeleporters()
		{
			using (TestForm form = new TestForm(0))
			{
				GameAsteroidManager manager = form.asteroidManager;
				Level level = form.levels[2];
				// Deactivating the level's teleporter checks that the manager builds its own
				// gates, which remain active after loading.
				level.gates[(int)GateType.TeleporterGate][0].Active = false;
				manager.CurrentLevel = level;
				Assert.Equal(level.asteroids.Count, manager.asteroids.Count);
				Assert.Single(manager.items[(int)ItemType.Shield]);
				Assert.NotSame(level.items[(int)ItemType.Shield], manager.items[(int)ItemType.Shield]);
				Assert.IsType<GateArcade02>(manager.gates[(int)GateType.ArcadeGate02][0]);
				Assert.True(manager.gates[(int)GateType.TeleporterGate][0].Active);
				Assert.Single(manager.warpTunnels);
				bool onSide, onEnd;
				// z 3400 lies between the gates at 2400 and 4400 and so is inside; z 5000 is past
				// the far gate.
				Assert.True(manager.warpTunnels[0].InsideThisTunnel(new Vector3(0, 0, 3400), out onSide, out onEnd));
				Assert.False(manager.warpTunnels[0].InsideThisTunnel(new Vector3(0, 0, 5000), out onSide, out onEnd));
				Assert.Single(manager.gates[(int)GateType.FinalGate]);
				Assert.Equal(level.TargetPosition, manager.gates[(int)GateType.FinalGate][0].Position);
			}
		}
	}
}
