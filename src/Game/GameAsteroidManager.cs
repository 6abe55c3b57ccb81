using System;
using System.Drawing;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RocketRacer.Helpers;
using RocketRacer.Graphics;
using RocketRacer.Shaders;
using RocketRacer.Sounds;
using RocketRacer.Properties;
using RocketRacer.GameScreens;
using RocketRacer.Game.Gates;
using RocketRacer.Game.Items;
using Font = RocketRacer.Graphics.Font;
using Texture = RocketRacer.Graphics.Texture;
using Material = Microsoft.DirectX.Direct3D.Material;

namespace RocketRacer.Game
{
	/// <summary>
	/// Owns the level's runtime copies of gates and items and their sounds and models, and draws
	/// them each frame. Gate list index 2 holds teleport gates, index 9 black holes and index 10
	/// the final gate.
	/// </summary>
	public class GameAsteroidManager : PhysicsAsteroidManager, IDisposable
	{
		public const float ItemSize = 70f;

		/// <summary>
		/// Indexed by gate type, so the order must match the gate list slots. The last "GateGoal"
		/// entry gives slot 10, the final gate, its own model.
		/// </summary>
		public static readonly string[] GateModelFilenames = new string[] {
			"GateNormal", "GateSpeed", "GateTeleport", "GateArcade", "GateArcade2",
			"GateArcade3", "GateKey01", "GateKey02", "GateKey03", "GateGoal", "GateGoal" };

		public static readonly string[] GateKeyOpenModelFilenames = new string[] {
			"GateKey01_open", "GateKey02_open", "GateKey03_open" };

		public static readonly string[] GateSoundFilenames = new string[] {
			"Hit.wav", "Hit2.wav", "Hit3.wav", "Hit4.wav", "Hit_Goal.wav", "GateSpeed.wav", "GateArcadeClose.wav" };

		public static readonly string[] ItemModelFilenames = new string[] {
			"Item_Health", "Item_Gravitron", "Item_Star", "Item_Shield", "Item_Rocket",
			"Key01", "Key02", "Key03" };

		private class PosAndDistance
		{
			public Point pos = new Point();
			public float distance;
			public float alpha;
			public ProductLogo productLogo;

			public PosAndDistance(Point setPos, float setDistance, float setAlpha, ProductLogo setProductLogo)
			{
				pos = setPos;
				distance = setDistance;
				alpha = setAlpha;
				productLogo = setProductLogo;
			}
		}
		private static List<PosAndDistance> remToDisplayDistance = new List<PosAndDistance>();

		public enum ProductLogo
		{
			None,
			Ascend,
			Touchdown
		}

		#region Sound helper methods

		public void PlayRocketMotorSound(float volume)
		{
			rocketMotorSound.PlayLooped();
			rocketMotorSound.Volume = volume;
		}

		public void ChangeRocketMotorPitchEffect(float pitchFactor)
		{
			rocketMotorSound.PitchFactor = pitchFactor;
		}

		public void StopRocketMotorSound()
		{
			rocketMotorSound.Stop();
		}

		public void PlayDefeatSound()
		{
			defeatSound.Play();
		}

		public void PlayVictorySound()
		{
			victorySound.Play();
		}

		#endregion

		#region Private members

		// Items
		public List<Item>[] items = new List<Item>[] {
			new List<Item>(), new List<Item>(), new List<Item>(),
			new List<Item>(), new List<Item>(), new List<Item>(),
			new List<Item>(), new List<Item>(), new List<Item>()
		};

		// Gates
		public List<Gate>[] gates = new List<Gate>[] {
			new List<Gate>(), new List<Gate>(), new List<Gate>(), new List<Gate>(), new List<Gate>(),
			new List<Gate>(), new List<Gate>(), new List<Gate>(), new List<Gate>(), new List<Gate>(),
			new List<Gate>()
		};
		public Sample[] gateSounds = new Sample[GateSoundFilenames.Length];

		#endregion

		#region Rocket motor sound

		Sample rocketMotorSound;

		#endregion

        #region Victory and defeat sounds
        // Game victory sound
        Sample victorySound;

        // Game defeat sound
        Sample defeatSound;

        #endregion
        #region Models

        /// <summary>
        /// Sizes must match ItemModelFilenames (8), GateModelFilenames (11) and
        /// GateKeyOpenModelFilenames (3), because the constructor fills them by those indices.
        /// </summary>
        AnimatedModel[] itemModels = new AnimatedModel[] {
			null, null, null, null, null, null, null, null
		};
		public AnimatedModel[] gateModels = new AnimatedModel[] {
			null, null, null, null, null,
			null, null, null, null, null,
			null
		};
		public AnimatedModel[] gateKeyOpenModels = new AnimatedModel[] {
			null, null, null
		};

		#endregion

		#region Warp tunnels

		public List<WarpTunnel> warpTunnels = new List<WarpTunnel>();

		#endregion

		#region Effects

		Texture hitDirectionTexture;
		int hitDirectionEffectTimeoutMs = 0;
		const int MaxHitDirectionTimeoutMs = 2000;
		float hitDirection = 0;

		#endregion

		public GameAsteroidManager(Level setLevel) : base(setLevel)
		{
			// Gate sounds
			for (int i = 0; i < GateSoundFilenames.Length; i++)
				gateSounds[i] = new Sample(GateSoundFilenames[i]);
			// Rocket motor sound
			rocketMotorSound = new Sample("RocketMotor.wav", 1);
			// Victory and defeat sounds
			victorySound = new Sample("Victory.wav", 1);
			defeatSound = new Sample("Defeat.wav", 1);
			// Item models
			for (int i = 0; i < ItemModelFilenames.Length; i++)
				itemModels[i] = new AnimatedModel(ItemModelFilenames[i]);
			// Gate models
			for (int i = 0; i < GateModelFilenames.Length; i++)
				gateModels[i] = new AnimatedModel(GateModelFilenames[i]);
			// Gate key open models
			for (int i = 0; i < GateKeyOpenModelFilenames.Length; i++)
				gateKeyOpenModels[i] = new AnimatedModel(GateKeyOpenModelFilenames[i]);
			// Hit direction texture
			hitDirectionTexture = new Texture("HitDirection.dds");
		}

		public override Level CurrentLevel
		{
			get
			{
				return level;
			}
			set
			{
				base.CurrentLevel = value;
				// Only the first 8 item slots are copied from the level. Copying the lists means
				// pickups removed at runtime leave the level's own lists untouched, but the Item
				// objects are shared, so their time is reset here.
				for (int i = 0; i < 8; i++)
				{
					items[i] = new List<Item>(level.items[i]);
					// Reset times
					foreach (Item item in items[i])
						item.time = item.maxTime;
				}
				for (int i = 0; i < level.gates.Length; i++)
				{
					// Gates are shared with the level as well, so every gate is set active again
					// on each level load.
					gates[i] = new List<Gate>(level.gates[i]);
					// Reset some gates
					foreach (Gate gate in gates[i])
						gate.Active = true;
				}
				// The final gate slot is always rebuilt with exactly one final gate placed at
				// TargetPosition, whatever the level holds.
				gates[(int)GateType.FinalGate] = new List<Gate>();
				Gate finalGate = new Gate(GateType.FinalGate);
				finalGate.Position = TargetPosition;
				gates[(int)GateType.FinalGate].Add(finalGate);
				// Do some precalculations for better performance at runtime
				warpTunnels.Clear();
				// Teleport gates are linked by matching LinkID to ID within their slot. Every
				// match adds a tunnel, so duplicate IDs give several tunnels, and a gate with no
				// match gives none.
				foreach (Gate gate in gates[(int)GateType.TeleporterGate])
				{
					if (!String.IsNullOrEmpty(gate.LinkID))
						foreach (Gate destination in gates[(int)GateType.TeleporterGate])
							if (destination.ID == gate.LinkID)
								warpTunnels.Add(new WarpTunnel(gate.Position, destination.Position));
				}
			}
		}

		public override Mission CurrentMission
		{
			get
			{
				return mission;
			}
			set
			{
				base.CurrentMission = value;
			}
		}

		#region IDisposable members

		public void Dispose()
		{
			for (int i = 0; i < GateSoundFilenames.Length; i++)
				if (gateSounds[i] != null)
					gateSounds[i].Dispose();
			rocketMotorSound.Dispose();
			victorySound.Dispose();
			defeatSound.Dispose();
			foreach (AnimatedModel model in itemModels)
				model.Dispose();
			foreach (AnimatedModel model in gateModels)
				model.Dispose();
			foreach (AnimatedModel model in gateKeyOpenModels)
				model.Dispose();
            if (hitDirectionTexture != null) hitDirectionTexture.Dispose();
        }
        #endregion

        /// <summary>
        /// Keeps at most 10 labels per frame. When full, the entry with the largest distance is
        /// overwritten, but only if the new one is closer. Example: the farthest is 5000, so a new
        /// 3000 replaces it and a new 6000 is dropped.
        /// </summary>
        public static void AddDistanceToBeDisplayed(Point screenPos, float distance, float alpha, ProductLogo productLogo)
		{
			if (remToDisplayDistance.Count < 10)
				remToDisplayDistance.Add(new PosAndDistance(screenPos, distance, alpha, productLogo));
			else
			{
				// Overwrite old pos and distance with highest distance
				float highestDistance = float.MinValue;
				PosAndDistance toRemove = null;
				foreach (PosAndDistance pad in remToDisplayDistance)
				{
					if (pad.distance > highestDistance)
					{
						highestDistance = pad.distance;
						toRemove = pad;
					}
				}
				if (distance < highestDistance)
				{
					toRemove.pos = screenPos;
					toRemove.distance = distance;
					toRemove.alpha = alpha;
					toRemove.productLogo = productLogo;
				}
			}
		}
		public void ShowAllDistances(Font smallFont)
		{
			foreach (PosAndDistance pad in remToDisplayDistance)
			{
				// Show distance above with small font
				smallFont.WriteSmallTextCentered(pad.pos.X, pad.pos.Y + 40,
					Texts.Distance + ": " + (int)Math.Round(pad.distance / 200 - 0.26f),
					pad.alpha * 0.5f);
				// Glow alpha for the ascend or touchdown logo
				if (pad.productLogo == ProductLogo.Ascend ||
					pad.productLogo == ProductLogo.Touchdown)
				{
					float alpha = 1 - (pad.distance / 4400);
					if (pad.distance < 700)
						alpha = -0.2f + (pad.distance / 700);
					if (alpha >= 0 && alpha > 1)
						alpha = 1;
	            }
            }
			// Labels are collected anew each frame, so the list is emptied after drawing.
			remToDisplayDistance.Clear();
		}

		protected override void SetHitDirectionEffect(float setDirection)
		{
			// The effect lasts 2000 ms. Its alpha is Math.Min(1, ms / 1000), so it stays fully
			// opaque for the first second and fades out over the second.
			hitDirectionEffectTimeoutMs = MaxHitDirectionTimeoutMs;
			hitDirection = setDirection;
			// Show "boom" effect
			EffectManager.AddHitEffect(GraphicForm.CameraPos + 750 *
				Vector3.TransformNormal(new Vector3(0, -0.1f, 1), GraphicForm.InverseViewMatrix));
		}

		public void ShowHitDirectionEffect()
		{
			if (hitDirectionEffectTimeoutMs > 0)
			{
				hitDirectionEffectTimeoutMs -= ElapsedTime.MsLastFrame;
				// Render hit direction effect texture with rotation
				hitDirectionTexture.RenderOnScreenWithRotation(
					new Point(GraphicForm.Resolution.Width / 2, GraphicForm.Resolution.Height / 2),
					GraphicForm.Resolution.Height / 2, (float)Math.PI + hitDirection,
					0, 0, 1, 1, Color.White, Math.Min(1, hitDirectionEffectTimeoutMs / 1000f));
			}
		}

		protected override void ShowAllItems(ParallaxShader shader,
			ref Color objectColor, ref float lastUpdatedAlpha, ref Vector3 cameraPos)
		{
			try
			{
				if (shader != null)
				{
					for (int itemNum = 0; itemNum < 8; itemNum++)
					{
						// Per item type, the material and colour are set once and alpha is reset
						// to 1. Diffuse is then updated only when an item's alpha differs from the
						// last one set, which saves state changes.
						itemModels[itemNum].Animate();
						shader.UpdateMaterialParameters(itemModels[itemNum].FirstMaterial);
						objectColor = Color.White;
						lastUpdatedAlpha = 1;
						shader.DiffuseColorValue = objectColor;
						shader.AmbientColorValue = Color.DarkGray;
						for (int i = 0; i < items[itemNum].Count; i++)
						{
							Vector3 itemPos = items[itemNum][i].Position;
							float distance = (itemPos - cameraPos).Length();
							// Draw all items
							// Only if close
							if (distance > 17000)
								continue;
							// If close, pickup
							float size = ItemSize;
							// Certain items do have a bigger size
							if (itemNum >= (int)ItemType.Key01)
								size *= 1.85f;
							// Pickup radius is size * 2.121. Example: 70 * 2.121 = 148.5 for
							// normal items. Types 5 and up are scaled by 1.85 to 129.5, giving a
							// radius of about 274.7.
							if (distance <= size * 2.121f)
							{
								// Show this item to the player, then delete it
								Player.HandleItem(this, items[itemNum][i]);
								// no need to render - and itemPos may be dirty
								items[itemNum].RemoveAt(i--);
								continue;
							}
							// Do some special render effects if item is too far away
							if (distance > 1475)
							{
								// Keep size by reducing it by distance
								size /= (distance / 1475);
								// Keep relative position to camera, but avoid big distances
								Vector3 relPos = itemPos - cameraPos;
								relPos.Normalize();
								itemPos = cameraPos + relPos * 1475;
							}
							Matrix newMatrix =
								Matrix.Scaling(size, size, size) *
								// Turn the item by x in y/z
								Matrix.RotationX(RocketRacerForm.DegToRad(90));
							// and move it...
							newMatrix.M41 = itemPos.X;
							newMatrix.M42 = itemPos.Y;
							newMatrix.M43 = itemPos.Z;
							// Check transparency
							float newAlpha = 1;
							// Alpha falls linearly from 1 at 10200 to 0 at 20400. Example: 15300
							// gives 0.5. Because this path culls beyond 17000, alpha stays above
							// about 0.33 here.
							if (distance > 10200)
							{
								// Full transparency at 20400, from 10200 it gets more and more transparent
								newAlpha = 1 - (distance - 10200) / 10200;
							}
							if (newAlpha != lastUpdatedAlpha)
							{
								lastUpdatedAlpha = newAlpha;
								// The float alpha in 0..1 is scaled to a byte, 0..255.
								objectColor = Color.FromArgb((byte)(newAlpha * 255), objectColor);
								shader.DiffuseColorValue = objectColor;
							}
							// Render item
							itemModels[itemNum].RenderWithShader(newMatrix, shader);
						}
					}
				}
				else
				{
					// Render without shader
					for (int itemNum = 0; itemNum < 8; itemNum++)
					{
						itemModels[itemNum].Animate();
						itemModels[itemNum].FirstMaterial.SelectWithoutShader();
						Material material = itemModels[itemNum].FirstMaterial.D3DMaterial;
						material.Ambient = Color.LightGray;
						objectColor = Color.White;
						lastUpdatedAlpha = 1;
						for (int i = 0; i < items[itemNum].Count; i++)
						{
							Vector3 itemPos = items[itemNum][i].Position;
							float distance = (itemPos - cameraPos).Length();
							// Draw all items
							// Only if close
							if (distance > 20400)
								continue;
							// If close, pickup
							float size = ItemSize;
							// Certain items do have a bigger size
							if (itemNum >= (int)ItemType.Key01)
								size *= 1.85f;
							if (distance <= size * 2.121f)
							{
								// Show this item to the player, then delete it
								Player.HandleItem(this, items[itemNum][i]);
								// no need to render - and itemPos may be dirty
								items[itemNum].RemoveAt(i--);
								continue;
							}
							// Do some special render effects if item is too far away
							if (distance > 1475)
							{
								// Keep size by reducing it by distance
								size /= (distance / 1475);
								// Keep relative position to camera, but avoid big distances
								Vector3 relPos = itemPos - cameraPos;
								relPos.Normalize();
								itemPos = cameraPos + relPos * 1475;
							}
							Matrix newMatrix =
								Matrix.Scaling(size, size, size) *
								// Turn the item by x in y/z
								Matrix.RotationX(RocketRacerForm.DegToRad(90));
							// and move it...
							newMatrix.M41 = itemPos.X;
							newMatrix.M42 = itemPos.Y;
							newMatrix.M43 = itemPos.Z;
							// Check transparency
							float newAlpha = 1;
							if (distance > 10200)
							{
								// Full transparency at 20400, from 10200 it gets more and more transparent
								newAlpha = 1 - (distance - 10200) / 10200;
							}
							if (newAlpha != lastUpdatedAlpha)
							{
								lastUpdatedAlpha = newAlpha;
								material.Diffuse = Color.FromArgb((byte)(newAlpha * 255), objectColor);
								GraphicForm.DirectXDevice.Material = material;
							}
							// Render item
							itemModels[itemNum].RenderWithoutShader(newMatrix);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write("Failed to execute ShowAllItems: " + ex.ToString());
			}
		}

		protected override void ShowAllGates(ParallaxShader shader,
			ref Color objectColor, ref float lastUpdatedAlpha, ref Vector3 cameraPos)
		{
			try
			{
				if (shader != null)
				{
					// Show all gates
					for (int i = 0; i < 11; i++)
					{
						// Slot 10 takes the model at index 10, the second "GateGoal".
						if (i == (int)GateType.BlackHole)
							// Skip black holes (drawn as effects in Render)
							continue;
						// Get right model
						int gateModelIndex = i;
						if (i >= GateModelFilenames.Length)
							gateModelIndex--;
						// Animation only for the arcade gates
						bool mustAnimateThisGate = (i == (int)GateType.ArcadeGate01 ||
							i == (int)GateType.ArcadeGate02 || i == (int)GateType.ArcadeGate03);
						// Setup shader and render params (will increase the fps)
						shader.UpdateMaterialParameters(gateModels[gateModelIndex].FirstMaterial);
						objectColor = Color.White;
						lastUpdatedAlpha = 1;
						shader.DiffuseColorValue = objectColor;
						shader.AmbientColorValue = Color.DarkGray;
						for (int i2 = 0; i2 < gates[i].Count; i2++)
						{
							Vector3 gatePos = gates[i][i2].Position;
							float distance = (gatePos - cameraPos).Length();
							float size = gates[i][i2].Size * 2f;
							float relSize = size;
							// Gates beyond MaxViewDepth - size are pulled inside the view depth
							// and shrunk to keep their apparent size. They are pushed out by up to
							// 0.8 * size, a tenth of the overshoot, so far gates still keep their
							// depth order.
							if (distance > MaxViewDepth - size)
							{
								// Keep size by reducing it by distance
								relSize /= (distance / (MaxViewDepth - size));
								// Keep relative position to camera, but avoid big distances
								Vector3 relPos = gatePos - cameraPos;
								relPos.Normalize();
								gatePos = cameraPos + relPos * (MaxViewDepth - size + Math.Min(size * 0.8f,
									(distance - MaxViewDepth) / 10.0f));
							}
							Matrix newMatrix =
								Matrix.Scaling(relSize, relSize, relSize) *
								// Rocket gate is in X and Z, normally its in X/Y
								// So turn the gate by x in y/z
								Matrix.RotationX(RocketRacerForm.DegToRad(90));
							float newAlpha = 1;
							newMatrix.M41 = gatePos.X;
							newMatrix.M42 = gatePos.Y;
							newMatrix.M43 = gatePos.Z;
							// Check transparency
							if (distance > 8500)
							{
								// Full transparency at 17000, from 8500 it gets more and more transparent
								newAlpha = 1 - (distance - 8500) / 8500;
								// If not visible anymore, just skip rendering it
								if (newAlpha < 0)
									continue;
							}
							if (newAlpha != lastUpdatedAlpha)
							{
								lastUpdatedAlpha = newAlpha;
								objectColor = Color.FromArgb((byte)(newAlpha * 255), objectColor);
								shader.DiffuseColorValue = objectColor;
							}
							AnimatedModel currentGateModel = gateModels[gateModelIndex];
							// Key gates in slots 6 to 8 switch to their open model once the player
							// holds the matching key.
							if (i == (int)GateType.KeyGate01 && Player.gotKey[0])
								currentGateModel = gateKeyOpenModels[0];
							else if (i == (int)GateType.KeyGate02 && Player.gotKey[1])
								currentGateModel = gateKeyOpenModels[1];
							else if (i == (int)GateType.KeyGate03 && Player.gotKey[2])
								currentGateModel = gateKeyOpenModels[2];
							// Render gate
							if (mustAnimateThisGate)
							{
								// Make animation time and needed ticks depended on gate
								int tick = i * 35 + i2;
								currentGateModel.AnimateCustom(tick);
								currentGateModel.RenderWithShader(newMatrix, shader);
								// Play sound when starting gate opening (only when player is near, not when camera is)
								if (distance < 5100 &&
									gateModels[gateModelIndex].IsAtAnimationFrame0(tick))
									EffectManager.PlaySoundEffect(
										EffectManager.EffectSoundType.ArcadeGate, 1, gatePos);
							}
							else
								currentGateModel.RenderWithShader(newMatrix, shader);
						}
					}
				}
				else
				{
					// Render without shader
					// Show all gates
					for (int i = 0; i < 11; i++)
					{
						if (i == (int)GateType.BlackHole)
							// Skip black holes (drawn as effects in Render)
							continue;
						// Get right model
						int gateModelIndex = i;
						if (i >= GateModelFilenames.Length)
							gateModelIndex--;
						// Animation only for the arcade gates
						bool mustAnimateThisGate = (i == (int)GateType.ArcadeGate01 ||
							i == (int)GateType.ArcadeGate02 || i == (int)GateType.ArcadeGate03);
						// Setup shader and render params (will increase the fps)
						objectColor = Color.White;
						lastUpdatedAlpha = 1;
						gateModels[gateModelIndex].FirstMaterial.SelectWithoutShader();
						Material material = gateModels[gateModelIndex].FirstMaterial.D3DMaterial;
						material.Ambient = Color.LightGray;
						for (int i2 = 0; i2 < gates[i].Count; i2++)
						{
							Vector3 gatePos = gates[i][i2].Position;
							float distance = (gatePos - cameraPos).Length();
							float size = gates[i][i2].Size * 2f;
                            // size keeps the unscaled value for the position clamp, and size2 is
                            // the drawn scale.
                            float size2 = gates[i][i2].Size * 2f;
							if (distance > MaxViewDepth - size)
							{
								// Keep size by reducing it by distance
								size2 /= (distance / (MaxViewDepth - size));
								// Keep relative position to camera, but avoid big distances
								Vector3 relPos = gatePos - cameraPos;
								relPos.Normalize();
								gatePos = cameraPos + relPos * (MaxViewDepth - size + Math.Min(size * 0.8f,
									(distance - MaxViewDepth) / 10.0f));
							}
							Matrix newMatrix =
								Matrix.Scaling(size2, size2, size2) *
								// Rocket gate is in X and Z, normally its in X/Y
								// So turn the gate by x in y/z
								Matrix.RotationX(RocketRacerForm.DegToRad(90));
							float newAlpha = 1;
							newMatrix.M41 = gatePos.X;
							newMatrix.M42 = gatePos.Y;
							newMatrix.M43 = gatePos.Z;
							// Check transparency
							if (distance > 8500)
							{
								// Full transparency at 17000, from 8500 it gets more and more transparent
								newAlpha = 1 - (distance - 8500) / 8500;
								// If not visible anymore, just skip rendering it
								if (newAlpha < 0)
									continue;
							}
							if (newAlpha != lastUpdatedAlpha)
							{
								lastUpdatedAlpha = newAlpha;
								material.Diffuse = Color.FromArgb((byte)(newAlpha * 255), objectColor);
								GraphicForm.DirectXDevice.Material = material;
							}
							AnimatedModel currentGateModel = gateModels[gateModelIndex];
							if (i == (int)GateType.KeyGate01 && Player.gotKey[0])
								currentGateModel = gateKeyOpenModels[0];
							else if (i == (int)GateType.KeyGate02 && Player.gotKey[1])
								currentGateModel = gateKeyOpenModels[1];
							else if (i == (int)GateType.KeyGate03 && Player.gotKey[2])
								currentGateModel = gateKeyOpenModels[2];
							// Render gate
							if (mustAnimateThisGate)
							{
								// Make animation time and needed ticks depended on gate
								int tick = i * 35 + i2;
								currentGateModel.AnimateCustom(tick);
								currentGateModel.RenderWithoutShader(newMatrix);
								// Play sound when starting gate opening (only when player is near, not when camera is)
								if (distance < 5100 &&
									gateModels[gateModelIndex].IsAtAnimationFrame0(tick))
									EffectManager.PlaySoundEffect(
										EffectManager.EffectSoundType.ArcadeGate, 1, gatePos);
							}
							else
							{
								currentGateModel.RenderWithoutShader(newMatrix);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write("Failed to execute ShowAllGates: " + ex.ToString());
			}
		}

		public void Render(Texture inGameTexture, Texture lightEffectTexture)
		{
			GraphicForm.EnableAlphaBlending();
			// Z buffering is off while the 2D overlays are drawn and is turned back on before the
			// 3D Render call.
			GraphicForm.DirectXDevice.RenderState.ZBufferEnable = false;
			Vector3 cameraPos = GraphicForm.CameraPos;
			// Clears any labels left over from the previous frame before new ones are collected.
			remToDisplayDistance.Clear();
			// Draw distance to target
			if (inGameTexture != null && !Player.GameOver)
			{
				Point drawPos = GraphicForm.Convert3DPointTo2D(TargetPosition);
				bool isInFrontOfCamera = GraphicForm.IsInFrontOfCamera(TargetPosition);
				// Show target logo only if in front of camera
				if (isInFrontOfCamera && drawPos.X >= 0 && drawPos.X < GraphicForm.Resolution.Width &&
					drawPos.Y >= 0 && drawPos.Y < GraphicForm.Resolution.Height)
				{
					// The 61 by 61 logo from the in-game texture is centred on the target's screen
					// position.
					Rectangle sourceRectangle = new Rectangle(106, 49, 61, 61);
					inGameTexture.RenderOnScreen(new Rectangle(
						drawPos.X - sourceRectangle.Width / 2, drawPos.Y - sourceRectangle.Height / 2,
						sourceRectangle.Width, sourceRectangle.Height), sourceRectangle);
				}
			}
			// Show distances to gates
			for (int i = 0; i < 11; i++)
			{
				if (i == (int)GateType.BlackHole || i == (int)GateType.FinalGate)
					continue;
				foreach (Gate gate in gates[i])
				{
					if (!gate.Active)
						continue;
					// Calculate alpha from distance
					Vector3 relPos = gate.Position - cameraPos;
					float distance = relPos.Length();
					float newAlpha = 1;
					// Gate time labels fade from 5100 to 8500, so they vanish well before the
					// gates themselves, which fade out at 17000.
					if (distance > 5100)
						// Full transparency at 8500, from 5100 it gets more and more transparent
						newAlpha = 1 - (distance - 5100) / (8500 - 5100);
					if (newAlpha < 0)
						continue;
					// The label anchor is raised 350 units so the text sits above the gate.
					Vector3 gatePos = gate.Position + new Vector3(-15, 350, 0);
					Point drawPos = GraphicForm.Convert3DPointTo2D(gatePos);
					bool isInFrontOfCamera = GraphicForm.IsInFrontOfCamera(gatePos);
					// Show distance to target only if in front of camera
					if (isInFrontOfCamera && drawPos.X >= 0 && drawPos.X < GraphicForm.Resolution.Width &&
						drawPos.Y >= 0 && drawPos.Y < GraphicForm.Resolution.Height)
						// Collect possible texts to display
						Mission.AddGateTime(gate.TimeBonusInSec, drawPos, newAlpha);
				}
			}

            // render items
            for (int itemNum = 0; itemNum < 8; itemNum++)
            {
                foreach (Item i in items[itemNum])
                {
                    Vector3 pos = i.Position;
                    float distance = (pos - cameraPos).Length();
                    if( distance > 10200)
                        continue;
                    if( GraphicForm.IsInFrontOfCamera( pos)==false)
                        continue;
                    Point p = GraphicForm.Convert3DPointTo2D( pos);
                    int size = 36;
                    // A 36-pixel margin lets the glow show for items just off screen.
                    if( p.X < -size || p.Y < -size)
                        continue;
                    if( p.X > GraphicForm.Resolution.Width +size || p.Y > GraphicForm.Resolution.Height +size)
                        continue;

					float newAlpha = 1;
					// The glow fades from 6800 to 10200 and is drawn at half alpha.
					if (distance > 10200 - 3400)
						// Full transparency at 10200, from 10200 - 3400 it gets more and more transparent
						newAlpha = 1 - (distance - (10200 - 3400)) / 3400;

                    lightEffectTexture.RenderOnScreen( new Rectangle( p.X - size, p.Y - size, size * 2, size * 2), i.Color, newAlpha * 0.5f);
                }
            }
            GraphicForm.DirectXDevice.RenderState.ZBufferEnable = true;

            // Draws the rest of the scene with the Z buffer active again.
            Render();

            // add effects
            foreach (Gate g in gates[(int)GateType.BlackHole])
			{
				// The black hole effect is always added, but its pull is applied only within 5100
				// of the camera.
				EffectManager.AddBlackHoleEffect(g.Position);
				if ((g.Position - cameraPos).Length() < 5100)
	                BlackHoleGravity(this, g.Position, 4250, 75.25f);
            }
            foreach (WarpTunnel tunnel in warpTunnels)
                tunnel.Render();
		}
	}

}
