using System;
using System.Drawing;
using System.Collections.Generic;
using Microsoft.DirectX;
using RocketRacer.Helpers;
using RocketRacer.Graphics;
using RocketRacer.Shaders;
using RocketRacer.GameScreens;
using RocketRacer.Game.Gates;

namespace RocketRacer.Game
{
	/// <summary>
	/// The asteroid field of the current level: drift, drawing, and the player's collisions with
	/// asteroids, deadly gates and black holes.
	/// </summary>
	public class PhysicsAsteroidManager
	{
		protected const float MaxViewDepth = 15000f;
		const float PlayerRadius = 40f;
		const float BlackHoleCoreRadius = 300f;
		const float InnerSectorRadius = 1500f;
		/// <summary>
		/// Arcade gates are open for the first half of each cycle and closed for the second.
		/// </summary>
		const int ArcadeGateCycleMs = 4000;

		protected Level level;
		protected Mission mission;
		/// <summary>
		/// Copies of the level's asteroids, so the level stays untouched.
		/// </summary>
		public List<Asteroid> asteroids = new List<Asteroid>();
		AnimatedModel asteroidModel = new AnimatedModel("Asteroid");
		ParallaxShader shader;

		public PhysicsAsteroidManager(Level setLevel)
		{
			try
			{
				shader = new ParallaxShader("ParallaxMapping.fx");
			}
			catch (Exception ex)
			{
				shader = null;
				Log.Write("Failed to load the parallax shader, rendering without it: " + ex.Message);
			}
			// Derived classes fill their own lists in their CurrentLevel override
			if (setLevel != null)
				CurrentLevel = setLevel;
		}

		public virtual Level CurrentLevel
		{
			get { return level; }
			set
			{
				level = value;
				asteroids.Clear();
				if (level != null)
					foreach (Asteroid asteroid in level.asteroids)
						asteroids.Add(new Asteroid(asteroid.position, asteroid.size));
			}
		}

		public virtual Mission CurrentMission
		{
			get { return mission; }
			set { mission = value; }
		}

		public Vector3 TargetPosition
		{
			get
			{
				if (level == null)
					return new Vector3(0, 0, 0);
				return level.TargetPosition;
			}
		}

		/// <summary>
		/// Moves and draws the asteroids, then the gates and items.
		/// </summary>
		public void Render()
		{
			Vector3 cameraPos = GraphicForm.CameraPos;
			float moveFactor = ElapsedTime.MoveFactorPerSecond;
			bool drawAsteroids = asteroidModel.Valid && asteroidModel.FirstMaterial != null;
			if (shader != null)
			{
				shader.Start();
				if (drawAsteroids)
				{
					shader.UpdateMaterialParameters(asteroidModel.FirstMaterial);
					shader.DiffuseColorValue = Color.White;
					shader.AmbientColorValue = Color.DarkGray;
				}
			}
			else if (drawAsteroids)
				asteroidModel.FirstMaterial.SelectWithoutShader();
			asteroidModel.Animate();
			foreach (Asteroid asteroid in asteroids)
			{
				asteroid.position += asteroid.movement * moveFactor;
				if (!drawAsteroids || (asteroid.position - cameraPos).Length() > MaxViewDepth)
					continue;
				Matrix matrix = Matrix.Scaling(asteroid.size, asteroid.size, asteroid.size) *
					Matrix.Translation(asteroid.position);
				if (shader != null)
					asteroidModel.RenderWithShader(matrix, shader);
				else
					asteroidModel.RenderWithoutShader(matrix);
			}
			Color objectColor = Color.White;
			float lastUpdatedAlpha = 1;
			ShowAllGates(shader, ref objectColor, ref lastUpdatedAlpha, ref cameraPos);
			ShowAllItems(shader, ref objectColor, ref lastUpdatedAlpha, ref cameraPos);
			if (shader != null)
				shader.End();
		}

		/// <summary>
		/// Checks the first asteroid touching the player: it is pushed away and the hit direction
		/// shown. Returns the impact speed (Player.Speed), 0 when nothing was hit.
		/// </summary>
		public float PlayerAsteroidCollision()
		{
			Vector3 cameraPos = GraphicForm.CameraPos;
			foreach (Asteroid asteroid in asteroids)
			{
				Vector3 direction = asteroid.position - cameraPos;
				float distance = direction.Length();
				float contactDistance = asteroid.size + PlayerRadius;
				if (distance >= contactDistance)
					continue;
				if (distance > 0)
					direction = direction * (1f / distance);
				else
					direction = Vector3.TransformNormal(new Vector3(0, 0, 1), GraphicForm.InverseViewMatrix);
				asteroid.movement = direction * (Player.Speed * Player.movementSpeedPerSecond);
				// One unit beyond contact, so the same hit is not counted again next frame
				asteroid.position = cameraPos + direction * (contactDistance + 1);
				Vector3 viewDirection = Vector3.TransformNormal(direction, GraphicForm.ViewMatrix);
				SetHitDirectionEffect((float)Math.Atan2(viewDirection.X, viewDirection.Y));
				return Player.Speed;
			}
			return 0f;
		}

		static bool IsArcadeGateClosed(int slot)
		{
			return (ElapsedTime.MsTotal + slot * ArcadeGateCycleMs / 3) % ArcadeGateCycleMs >=
				ArcadeGateCycleMs / 2;
		}

		/// <summary>
		/// True for a deadly gate contact: a closed arcade gate or a key gate without its key
		/// within Size, or a black hole's core (sets Player.diedThroughBlackHole).
		/// </summary>
		public bool PlayerGateCollision(PhysicsAsteroidManager asteroidManager, Vector3 position)
		{
			List<Gate>[] gates = ((GameAsteroidManager)asteroidManager).gates;
			for (int slot = (int)GateType.ArcadeGate01; slot <= (int)GateType.KeyGate03; slot++)
				foreach (Gate gate in gates[slot])
				{
					if (!gate.Active || (gate.Position - position).Length() >= gate.Size)
						continue;
					if (slot >= (int)GateType.KeyGate01)
					{
						if (!Player.gotKey[slot - (int)GateType.KeyGate01])
							return true;
					}
					else if (IsArcadeGateClosed(slot))
						return true;
				}
			foreach (Gate blackHole in gates[(int)GateType.BlackHole])
				if ((blackHole.Position - position).Length() < BlackHoleCoreRadius)
				{
					Player.diedThroughBlackHole = true;
					return true;
				}
			return false;
		}

		/// <summary>
		/// Pulls asteroids and the player within radius toward the hole, harder the closer they are.
		/// </summary>
		protected static void BlackHoleGravity(PhysicsAsteroidManager asteroidManager, Vector3 position,
			float radius, float strength)
		{
			float moveFactor = ElapsedTime.MoveFactorPerSecond;
			foreach (Asteroid asteroid in asteroidManager.asteroids)
			{
				Vector3 toHole = position - asteroid.position;
				float distance = toHole.Length();
				if (distance > 0 && distance < radius)
					asteroid.movement += toHole * (strength * (1 - distance / radius) * moveFactor / distance);
			}
			Vector3 toCenter = position - GraphicForm.CameraPos;
			float playerDistance = toCenter.Length();
			if (playerDistance > 0 && playerDistance < radius)
			{
				Vector3 pull = toCenter * (strength * 4 * (1 - playerDistance / radius) * moveFactor / playerDistance);
				GraphicForm.ViewMatrix = Matrix.Translation(-pull) * GraphicForm.ViewMatrix;
			}
		}

		/// <summary>
		/// Clears the space around the player, e.g. after a lost life.
		/// </summary>
		public void KillAllInnerSectorAsteroids()
		{
			Vector3 cameraPos = GraphicForm.CameraPos;
			for (int i = asteroids.Count - 1; i >= 0; i--)
				if ((asteroids[i].position - cameraPos).Length() < InnerSectorRadius)
					asteroids.RemoveAt(i);
		}

		protected virtual void SetHitDirectionEffect(float setDirection)
		{
		}

		protected virtual void ShowAllItems(ParallaxShader shader,
			ref Color objectColor, ref float lastUpdatedAlpha, ref Vector3 cameraPos)
		{
		}

		protected virtual void ShowAllGates(ParallaxShader shader,
			ref Color objectColor, ref float lastUpdatedAlpha, ref Vector3 cameraPos)
		{
		}
	}
}
