/*
 * Keeps one shared list of short-lived billboard effects (explosions, lights, smoke, item bursts,
 * black holes, space clouds) and plays positional sound samples. The static Add helpers build
 * Effect entries. Each entry takes its lifetime and texture from parallel tables, and AddEffect
 * gives it a per-type color, growth and orientation; these helpers can run before any manager
 * exists. An EffectManager must be constructed first, because its constructor loads the textures
 * that rendering reads and fills the static sound and shield fields. Each frame HandleAllEffects
 * measures camera distances, sorts far to near, renders every effect, and drops those whose time
 * ran out or that are beyond 1122 units.
 */
namespace RocketRacer.Game
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using Microsoft.DirectX;
	using D3D = Microsoft.DirectX.Direct3D;
	using RocketRacer;
	using RocketRacer.Sounds;
	using RocketRacer.Helpers;
	using RocketRacer.Graphics;


	/// <summary>
	/// Manage effect texture quads and sounds.
	/// </summary>
	public class EffectManager
	{
		/// <summary>
		/// The constructor loads these texture files in this order, and EffectTextureNum values and
		/// the LightEffectTexture property index into the resulting array.
		/// </summary>
		static string[] EffectTextureFilenames = new string[] {
			"Smoke.dds",
			"ExplosionRing.dds",
			"LightEffect.dds",
			"Ring.dds",
			"lines_hit.dds",
			"Lightspeed.dds",
			"Effect_Speed.dds",
			"Effect_Stars.dds",
			"Effect_health.dds",
			"Effect_Gravitron3.dds",
			"Effect_Star.dds",
			"Effect_Rocket.dds",
			"Effect_Black_Hole.dds",
			"SpaceScene01.dds",
			"SpaceScene02.dds",
			"SpaceScene03.dds",
			"SpaceScene04.dds",
			"SpaceScene05.dds",
			"Collect.dds",
		};

		/// <summary>
		/// Members are cast to ints to index EffectTextureFilenames; only LightEffect is read here,
		/// giving index 2, "LightEffect.dds".
		/// </summary>
		enum EffectTextureType
		{
			Smoke,
			ExplosionRing,
			LightEffect,
			Ring,
			LinesHit,
			LightSpeed,
			LightSpeed2,
			CollectBig,
			ItemHealth,
			ItemGravitron,
			ItemStar,
			ItemRocket,
			BlackHole,
			SpaceScene01,
			SpaceScene02,
			SpaceScene03,
			SpaceScene04,
			SpaceScene05,
			Stars,
		}

		/// <summary>
		/// Loaded per instance and indexed by EffectTextureNum; Effect.Render reads them through
		/// the manager passed to it.
		/// </summary>
		Texture[] effectTextures;
		/// <summary>
		/// Drawn only as the beam through the centre of the largest black hole layer.
		/// </summary>
		Texture laserTexture;

		/// <summary>
		/// Static but assigned in the constructor, so ShowShieldEffect and StopShieldEffectSound
		/// need an EffectManager to have been built first.
		/// </summary>
		static Texture shieldTexture = null;
		static Sample shieldLoopSound = null;

	
		/// <summary>
		/// Animated texture names without an extension, combined with the effects directory in the
		/// constructor.
		/// </summary>
		static string[] ExplosionTextureFilenames = new string[] {
			"destroy"
		};

		enum ExplosionTextureType
		{
			SmallExplosion,
		}

		/// <summary>
		/// SmallExplosion effects pick their entry as EffectTextureNum modulo this array's length,
		/// which is 0 with one entry.
		/// </summary>
		AnimatedTexture[] explosionTextures;

		static string[] EffectSoundFilenames = new string[] {
			"Explosion.wav",
			"ExplosionSmall.wav",
			"GateArcadeClose.wav",
			"GateKeyOpen.wav",
			"ItemCollect.wav",
			"Health.wav",
			"Gravitron2.wav",
			"Gravitron.wav",
			"Speed.wav",
			"Shield.wav",
			"ExtraLife.wav",
			"Warning.wav",
		};

		/// <summary>
		/// Each member's int value indexes EffectSoundFilenames and effectSounds, so this enum and
		/// the file list must stay in the same order.
		/// </summary>
		public enum EffectSoundType
		{
			Explosion,
			ExplosionSmall,
			ArcadeGate,
			GateKeyOpen,
			ItemCollect,
			Health,
			GravitronStart,
			GravitronLoop,
			Speed,
			Shield,
			ExtraLife,
			BeepWarning,
		}

		/// <summary>
		/// Holds null Samples until the constructor replaces the array with loaded ones; every Play
		/// helper indexes it directly.
		/// </summary>
		static Sample[] effectSounds = new Sample[EffectSoundFilenames.Length];

		/// <summary>
		/// Lifetime in milliseconds per EffectType, read by (int)type in the Effect constructor. A
		/// 0 entry makes the effect render once and then be removed, since its time reaches maxTime
		/// after the first frame, so a caller must add it again every frame to keep it visible.
		/// </summary>
		static int[] EffectMaxTime = new int[] {
			2000, // Smoke
			1500, // SmallExplosion
			2500, // ExplosionRing
			200, // LightVeryShort
			625, // LightShort
			1500, // LightLong
			0, // LightInstant
			0, // ItemGlow
			950, // ItemCollect
			2200, // ItemStar
			500, // ItemStarLines
			2000, // ItemHealth
			700, // ItemGravitron
			2200, // ItemSpeed
			2200, // ItemRocket
			0, // BlackHole
			0, // SpaceScene01
			0, // SpaceScene02
			0, // SpaceScene03
			0, // SpaceScene04
			0, // SpaceScene05
			1000, // Stars
			1000, // GateEffect
			0, // LightSpeed
		};

		/// <summary>
		/// Index into effectTextures per EffectType, read by (int)type; for example ItemStar and
		/// ItemSpeed both map to 10, "Effect_Star.dds". For SmallExplosion the value is applied
		/// modulo explosionTextures instead.
		/// </summary>
		static int[] EffectTextureNum = new int[] {
			0, // Smoke
			0, // SmallExplosion
			1, // ExplosionRing
			2, // LightVeryShort
			2, // LightShort
			2, // LightLong
			2, // LightInstant
			2, // ItemGlow
			7, // ItemCollect
			10, // ItemStar
			4, // ItemStarLines
			8, // ItemHealth
			9, // ItemGravitron
			10, // ItemSpeed
			11, // ItemRocket
			12, // BlackHole
			13, // SpaceScene01
			14, // SpaceScene02
			15, // SpaceScene03
			16, // SpaceScene04
			17, // SpaceScene05
			18, // Stars
			6, // GateEffect
			5, // LightSpeed
		};

		/// <summary>
		/// Values index EffectMaxTime and EffectTextureNum, whose entries run in this same order up
		/// to LightSpeed.
		/// </summary>
		public enum EffectType
		{
			Smoke,
			SmallExplosion,
			ExplosionRing,
			LightVeryShort,
			LightShort,
			LightLong,
			LightInstant,
			ItemGlow,
			ItemCollect,
			ItemStar,
			ItemStarLines,
			ItemHealth,
			ItemGravitron,
			ItemSpeed,
			ItemRocket,
			BlackHole,
			SpaceScene01,
			SpaceScene02,
			SpaceScene03,
			SpaceScene04,
			SpaceScene05,
			Stars,
			GateEffect,
			LightSpeed,
			None,
		}


		/// <summary>
		/// One live effect: its lifetime clock, size interpolation, color and orientation, plus the
		/// camera distance used for sorting, fading and removal.
		/// </summary>
		class Effect
		{
			/// <summary>
			/// Logical position, moved by UpdateEffect; rendering uses position, which CalcDistance
			/// refreshes from it.
			/// </summary>
			public Vector3 pos;
			/// <summary>
			/// The rendered size moves linearly from size to endSize over the lifetime.
			/// </summary>
			public float size, endSize;
			public EffectType type;
			public int time, maxTime;
			public float rotation;
			public Color color = Color.White;

			/// <summary>
			/// Tag matched by UpdateEffect; it is -1 when the effect is added through the
			/// four-argument AddEffect.
			/// </summary>
			public int id;

			//calculated in AddEffect to not fall for
			//inconsistend rotation levels
			public Vector3 vecGroundRight;
			public Vector3 vecGroundUp;

			/// <summary>
			/// Camera distance from the last CalcDistance, read by CompareEffects and by the fade
			/// and removal checks in Render.
			/// </summary>
			public float distance;
			Vector3 position;	

			public Effect(Vector3 setPos, float setSize, EffectType setType, int setId)
			{
				position = pos = setPos;
				size = endSize = setSize;
				type = setType;

				time = 0;
				maxTime = EffectMaxTime[(int)type];
				rotation = 0;
				color = Color.White;

				id = setId;
			}

			public bool IsLightEffect
			{
				get
				{
					return
						type == EffectType.LightVeryShort ||
						type == EffectType.LightShort ||
						type == EffectType.LightLong ||
						type == EffectType.LightInstant;
				}
			}

			public bool IsExplosion
			{
				get
				{
					return type == EffectType.SmallExplosion;
				}
			}

			/// <summary>
			/// BlackHole counts as a ring, so it is drawn flat in the plane of its own ground
			/// vectors.
			/// </summary>
			public bool IsRing
			{
				get
				{
					return type == EffectType.ExplosionRing || type == EffectType.BlackHole;
				}
			}

			/// <summary>
			/// Light effects are placed 2 units nearer the camera along the view ray, so they sort
			/// later and draw in front of an object at the same spot. For example, an effect 100
			/// units away is measured and drawn at 98.
			/// </summary>
			public void CalcDistance(Vector3 cameraPos)
			{
				position = pos;
				if(IsLightEffect)
				{ 
					Vector3 offset = pos - cameraPos;
					offset.Normalize();
					position -= offset * 2.0f;
				}

				distance = (position - cameraPos).Length();
			}

			/// <summary>
			/// Draws the effect for one frame and then advances its clock, returning true when it
			/// should be removed. relativeTime is time/maxTime, or 0 for zero-lifetime effects, and
			/// it drives size, alpha and the explosion frame.
			/// </summary>
			public bool Render(Vector3 camPos, EffectManager effectManager)
			{
				float relativeTime;
				if (maxTime == 0)
					relativeTime = 0.0f;
				else
					relativeTime = (float)time / maxTime;
				// For example, Smoke with size 40 and endSize 80 at relativeTime 0.25 draws at 50.
				float effectiveSize = size + ((endSize - size) * relativeTime);

				// Calculate the right alpha and size for the given effect
				Color col = color;
				if (IsExplosion)
				{
					if (relativeTime > 0.8f)
					{
						// Fades over the last fifth of the lifetime: at relativeTime 0.9 the alpha
						// is scaled by 1 - 0.1*5 = 0.5.
						col = Color.FromArgb((byte)(color.A * (1 - ((relativeTime - 0.8f) * 5))), color);
					}

					int count = EffectTextureNum[(int)type];
					// The frame index is relativeTime times the animation length, so the animation
					// plays once over maxTime.
					AnimatedTexture texture = effectManager.explosionTextures[count % effectManager.explosionTextures.Length];

					Billboard.Render(
						texture,
						(int)(relativeTime * texture.AnimationLength),
						Billboard.BlendMode.NormalAlphaBlending,
						position,
						effectiveSize,
						rotation,
						col);
				}
				else
				{
					float alpha = 1.0f;
					if (IsLightEffect)
					{
						if (relativeTime > 0.5f)
						{
							// Lights shrink in their second half; at relativeTime 1.0 the factor
							// is 1 - 0.5*1.9 = 0.05, applied on top of the 1.6 end-size growth
							// from AddEffect.
							effectiveSize *= 1 - ((relativeTime - 0.5f) * 1.9f);
						}
					}
					else
					{
						// Timed effects fade in over the first tenth of their life: relativeTime
						// 0.05 gives alpha 0.5.
						if (maxTime > 0 && relativeTime < 0.1f)
						{
							alpha = relativeTime * 10f;
						}
						else if (type == EffectType.Smoke)
						{
							// Smoke fades linearly from 1 at 0.1 to 0 at the end; at 0.55 its
							// alpha is 0.5.
							alpha = 1.0f - ((relativeTime - 0.1f) / 0.9f);
						}
						else
						{
							if (relativeTime > 0.75f)
							{
								// Other effects fade out over the last quarter; relativeTime 0.875
								// gives alpha 0.5.
								alpha = 1 - ((relativeTime - 0.75f) * 4);
							}
						}
					}
					
					Vector3 renderPos = position;
					float renderSize = effectiveSize;

					if (type == EffectType.BlackHole ||
						type == EffectType.SpaceScene01 ||
						type == EffectType.SpaceScene02 ||
						type == EffectType.SpaceScene03 ||
						type == EffectType.SpaceScene04 ||
						type == EffectType.SpaceScene05)
					{
						// Space effects fade out between 4*1615 = 6460 and 8075 units, which is
						// also AddEffect's cut-off. Clouds also fade in as they get closer than
						// 1615 units; for example, 807.5 units gives half alpha.
						float maxDist = 1615f;

						// Calc alpha value
						if (distance > maxDist * 4)
						{
							alpha *= 1.0f - (distance - (maxDist * 4)) / (maxDist * 1);
						}
						if (type != EffectType.BlackHole && distance < maxDist)
						{
							alpha *= distance / maxDist;
						}
						if (alpha > 1.0f)
							alpha = 1.0f;
						if (alpha < 0.0f)
							alpha = 0.0f;

						// Smooth black hole transition at end
						if (type == EffectType.BlackHole)
						{
							// Black holes use a nearer 1105-unit radius for the shell below, while
							// clouds keep 1615 and are halved in alpha.
							maxDist = 1105f;
						}
						else
						{
							// Black hole is dark, stars should not blind player
							alpha *= 0.5f;
						}

                        // Beyond maxDist the quad is moved onto a sphere of radius maxDist around
                        // the camera and shrunk by maxDist/distance, so its on-screen size is
                        // unchanged. At 3230 units with maxDist 1615, it draws at 1615 with half
                        // its size.
                        float distModify = 1.0f;
                        if (distance > maxDist)
                        {
                            distModify = 1.0f / (distance / maxDist);
                            renderSize *= distModify;
                            Vector3 offsetVector = renderPos - camPos;
                            offsetVector.Normalize();
                            renderPos = camPos + offsetVector * maxDist;
                        }

                        // Render light in black hole center
						if (type == EffectType.BlackHole && size >= 999)
						{
							Billboard.RenderLaser(
								effectManager.laserTexture,
								renderPos + new Vector3(-28, -1000, 250) * distModify,
								renderPos + new Vector3(35, 1000, -250) * distModify,
								renderSize * 134 / 1000,
								Color.FromArgb((byte)(115 * distModify * alpha), 255, 255, 210));
						}
                    }
                    else if (distance > 841.5f)
                    {
                        // Ordinary effects fade from full alpha at 841.5 units to zero at 1122,
                        // which is also the removal distance below.
                        alpha *= 1.0f - (distance - 841.5f) / 280.5f;
                    }
					
					// Apply alpha to color
					if(alpha != 1.0f)
					{
						if (alpha > 1.0f)
							alpha = 1.0f;
						if (alpha < 0.0f)
							alpha = 0.0f;
						// Alpha is clamped to 0..1 and multiplied into the color's own alpha, so
						// the per-type alphas set in AddEffect are scaled rather than replaced.
						col = Color.FromArgb((byte)(color.A * alpha), color);
					}

					// && binds tighter than ||, so this spins BlackHole, ItemStar and ItemCollect
					// effects, adding MoveFactorPerSecond each frame.
					if (IsRing && type != EffectType.ExplosionRing ||
						type == EffectType.ItemStar ||
						type == EffectType.ItemCollect)
					{
						rotation += ElapsedTime.MoveFactorPerSecond;
					}

					if (IsRing)
					{
						// Black hole layers blend additively in the tilted plane computed in
						// AddEffect.
						if (type == EffectType.BlackHole)
						{
							Billboard.RenderOnGround(
								effectManager.effectTextures[EffectTextureNum[(int)type]].D3DTexture,
								Billboard.BlendMode.AdditiveEffect,
								renderPos,
								renderSize,
								rotation, col,
								vecGroundRight, vecGroundUp);
						}
						else if (type == EffectType.ExplosionRing)
						{
							// This is an actually explosion texture and contains nice alpha blending
							Billboard.RenderOnGround(
								effectManager.effectTextures[EffectTextureNum[(int)type]],
								renderPos,
								renderSize,
								rotation,
								col,
								vecGroundRight, vecGroundUp);
						}
						else if (effectManager.effectTextures[EffectTextureNum[(int)type]].HasAlphaPixels)
						{
							Billboard.RenderOnGround(
								effectManager.effectTextures[EffectTextureNum[(int)type]],
								renderPos,
								renderSize,
								rotation, col,
								Billboard.vecGroundUp, Billboard.vecGroundDepth);
						}
						else
						{
							Billboard.RenderOnGround(effectManager.effectTextures[EffectTextureNum[(int)type]].D3DTexture,
								Billboard.BlendMode.AdditiveEffect,
								renderPos,
								renderSize,
								rotation, col,
								Billboard.vecGroundUp, Billboard.vecGroundDepth);

						}
					}
					else if (IsLightEffect)
					{
						// Light effects ignore rotation and use the LightEffect blend mode.
						Billboard.Render(effectManager.effectTextures[EffectTextureNum[(int)type]].D3DTexture,
							Billboard.BlendMode.LightEffect,
							renderPos,
							renderSize, col);
					}
					else
					{
						// Textures with alpha pixels use the alpha-blended overload; all others
						// are blended additively.
						if (effectManager.effectTextures[EffectTextureNum[(int)type]].HasAlphaPixels)
						{
							Billboard.Render(effectManager.effectTextures[EffectTextureNum[(int)type]],
								renderPos,
								renderSize,
								rotation, col);
						}
						else
						{
							Billboard.Render(effectManager.effectTextures[EffectTextureNum[(int)type]].D3DTexture,
								Billboard.BlendMode.AdditiveEffect,
								renderPos,
								renderSize,
								rotation, col);
						}
					}
				}


				// Effect is over when time runs out
				time += ElapsedTime.MsLastFrame;
				// Any effect farther than 1122 units is also removed, whatever its remaining time.
				if (time >= maxTime || distance > 1122f)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Shared by every EffectManager instance and by the static Add helpers; only
		/// HandleAllEffects and KillAllEffects remove entries.
		/// </summary>
		static List<Effect> effects = new List<Effect>();

		/// <summary>
		/// Cycles 1 to 17 and then 0, shifting each newly added effect slightly.
		/// </summary>
		static int offsetCounter = 0;

		/// <summary>
		/// Loads every texture and sound from fixed names. It must run before HandleAllEffects
		/// renders and before any sound helper plays.
		/// </summary>
		public EffectManager()
		{
			// Load all the textures
			effectTextures = new Texture[EffectTextureFilenames.Length];
			for (int num = 0; num < effectTextures.Length; num++)
			{
				effectTextures[num] = new Texture(System.IO.Path.Combine(RocketRacer.Helpers.Directories.TextureEffectsSubDirectory, EffectTextureFilenames[num]));
			}
			
			laserTexture = new Texture(System.IO.Path.Combine(RocketRacer.Helpers.Directories.TextureEffectsSubDirectory, "Laser.dds"));

			shieldTexture = new Texture(System.IO.Path.Combine(RocketRacer.Helpers.Directories.TextureEffectsSubDirectory, "Effect_Shield2.dds"));
			shieldLoopSound = new Sample("ShieldLoop.wav");

			explosionTextures = new AnimatedTexture[ExplosionTextureFilenames.Length];
			for (int num = 0; num < explosionTextures.Length; num++)
			{
				explosionTextures[num] = new AnimatedTexture(System.IO.Path.Combine(RocketRacer.Helpers.Directories.TextureEffectsSubDirectory, ExplosionTextureFilenames[num]));
			}

			effectSounds = new Sample[EffectSoundFilenames.Length];
			for (int num = 0; num < effectSounds.Length; num++)
			{
				effectSounds[num] = new Sample(EffectSoundFilenames[num]);
			}
		}

		/// <summary>
		/// Comparer function for the sorting.
		/// Sorts by farest distance first.
		/// </summary>
		static int CompareEffects(Effect effect1, Effect effect2)
		{
			// Null effects compare as equal; effects at 10 and 20 units return 1, which places the
			// 20-unit one first.
			if (effect1 == null || effect2 == null)
				return 0;

			if (effect1.distance == effect2.distance)
				return 0;
			else if (effect1.distance < effect2.distance)
				return 1;
			else
				return -1;
		}

		public Texture LightEffectTexture
		{
			get
			{
				return effectTextures[(int)EffectTextureType.LightEffect];
			}
		}

		public AnimatedTexture SmallExplosion
		{
			get
			{
				return explosionTextures[(int)ExplosionTextureType.SmallExplosion];
			}
		}

		/// <summary>
		/// Builds one Effect and appends it, skipping any that is more than 5*1615 = 8075 units
		/// from the camera. scaleFactor becomes the start size. The rotation argument is used only
		/// for space clouds and black holes; the per-type branches set color, end size and ground
		/// orientation.
		/// </summary>
		public static void AddEffect(Vector3 position, EffectType type, float scaleFactor, float rotation, int setId)
		{
			float renderMaxDistance = 1615f;

			float distToCam = (position - GraphicForm.CameraPos).Length();
			if (distToCam > renderMaxDistance * 5)
			{
				return; // Effect is too far away, dont add it then...
			}

			Effect effect = new Effect(position, scaleFactor, type, setId);

			// Add small offset every time
			offsetCounter = (offsetCounter + 1) % 18;
			// Moves pos by at most 17 steps, up to (0.068, 0.102, 0.136), so effects added at one
			// point do not share an exact position.
			effect.pos += (new Vector3(0.004f, 0.006f, 0.008f)) * offsetCounter;
			
			if (type == EffectType.LightSpeed)
			{
				effect.color = Color.FromArgb(120, 220, 230, 255);
			}
			else if (
				type == EffectType.SpaceScene01 ||
				type == EffectType.SpaceScene02 ||
				type == EffectType.SpaceScene03 ||
				type == EffectType.SpaceScene04 ||
				type == EffectType.SpaceScene05)
			{
				// Takes the color stored by the latest AddSpaceCloud call.
				effect.color = spaceCloudColor;
				effect.rotation = rotation;
			}
			else if (type == EffectType.Stars)
			{
				effect.color = Color.FromArgb(100, 220, 230, 255);
				effect.rotation = RandomHelper.GetRandomFloat(0.0f, 6.0f);
			}
			else if (type == EffectType.Smoke)
			{
				effect.endSize *= 2.0f;
				effect.color = Color.FromArgb(80, effect.color);
			}
			else if (type == EffectType.BlackHole)
			{
				effect.color = Color.FromArgb(200, effect.color);
				
				// The plane is tilted 1.25 radians in pitch and rolled by rotation*MsTotal/2594,
				// so each layer's plane turns over time at a rate set by rotation.
				Matrix rotationMatrix = Matrix.RotationYawPitchRoll(0,
					1.25f,
					rotation * ElapsedTime.MsTotal / 2594);

				effect.vecGroundRight = Billboard.vecGroundRight;
				effect.vecGroundRight.TransformNormal(rotationMatrix);

				effect.vecGroundUp = Billboard.vecGroundUp;
				effect.vecGroundUp.TransformNormal(rotationMatrix);

            }
			else if(type == EffectType.ExplosionRing ||
				type == EffectType.ItemGravitron ||
				type == EffectType.ItemCollect ||
				type == EffectType.ItemStarLines)
			{
				// These bursts grow to 15 times their start size and get a random orientation.
				effect.endSize *= 15;

				Matrix rotationMatrix = Matrix.RotationYawPitchRoll(
					RandomHelper.GetRandomFloat(0, (float)Math.PI * 2),
					RandomHelper.GetRandomFloat(0, (float)Math.PI * 2),
					RandomHelper.GetRandomFloat(0, (float)Math.PI * 2));

				effect.vecGroundRight = Billboard.vecGroundRight;
				effect.vecGroundRight.TransformNormal(rotationMatrix);

				effect.vecGroundUp = Billboard.vecGroundUp;
				effect.vecGroundUp.TransformNormal(rotationMatrix);
			}
			else
			{
				if (effect.IsExplosion)
				{
					effect.endSize *= 1.3f;
				}
				else if (effect.IsLightEffect)
				{
					effect.endSize *= 1.6f;
					effect.color = Color.White;
				}
				else if(type == EffectType.ItemGlow)
				{
					// Pushes the glow 10 units farther from the camera and gives it a fixed
					// translucent tint.
					Vector3 dir = effect.pos - GraphicForm.CameraPos;
					dir.Normalize();
					effect.pos += dir * 10;

					effect.color = Color.FromArgb(160, 255, 160, 100);
				} 
			}
			
			effects.Add(effect);
		}

		/// <summary>
		/// Untagged effects get id -1, so UpdateEffect(pos, -1) moves all of them.
		/// </summary>
		public static void AddEffect(Vector3 position, EffectType type, float scaleFactor, float rotation)
		{
			AddEffect(position, type, scaleFactor, rotation, -1);
		}

		/// <summary>
		/// Volume falls linearly with camera distance: scale = 1.05*(1 - d/4675), capped at 1, then
		/// multiplied by 0.35 outside the game. For example, 2337.5 units gives 0.525; in game,
		/// sounds beyond about 4630 units fall under 0.01 and are not played.
		/// </summary>
		public static void PlaySoundEffect(EffectSoundType soundType, float volume, Vector3 pos)
		{
			Vector3 playerPos = GraphicForm.CameraPos;

			Vector3 tmp = pos - playerPos;
			float distance = tmp.Length();
			float sound3dScale = 1.0f - (distance / 4675f);
			sound3dScale *= 1.05f;
			if (sound3dScale > 1.0f)
				sound3dScale = 1.0f;

			// Use only 35% of other sounds when in menu
			if (!RocketRacerForm.InGame)
			{
				sound3dScale *= 0.35f;
			}

			if (sound3dScale > 0.01f)
			{
				Sample s = effectSounds[(int)soundType];
				// TransformNormal ignores translation, so this rotates the offset into view space,
				// where X is left or right of the camera; pan is X/4675 clamped to ±0.75.
				tmp.TransformNormal(GraphicForm.ViewMatrix);
				float pan = tmp.X / 4675f;
				if (pan < -0.75f)
					pan = -0.75f;
				else if (pan > 0.75f)
					pan = 0.75f;
				// The final volume never drops below 0.05 for a sound that plays.
				s.Play(0.05f + 0.95f * sound3dScale * volume, pan, true);
				if (distance > 3506.25f)
				{
					// Beyond 3506.25 units (three quarters of 4675) the pitch drops linearly,
					// reaching 0.85 at 4675.
					s.PitchFactor = 1.0f - 0.15f * ((distance - 3506.25f) / 1168.75f);
				}
			}
		}

		public static void PlayExplosionSound()
		{
			// Plays at full volume with no position or pan.
			effectSounds[(int)EffectSoundType.Explosion].Play();
		}

		public static void PlaySoundEffect(EffectSoundType soundType)
		{
			effectSounds[(int)soundType].Play();
		}

		public static void PlayGravitronSound()
		{
			// Checks IsPlayingLooped so that calling this every frame does not restart the loop.
			Sample s = effectSounds[(int)EffectSoundType.GravitronLoop];
			if (!s.IsPlayingLooped)
			{
				s.PlayLooped();
			}
		}
		public static void StopGravitronSound()
		{
			Sample s = effectSounds[(int)EffectSoundType.GravitronLoop];
			if (s.IsPlayingLooped)
			{
				s.Stop();
			}
		}
			
		/// <summary>
		/// Moves every effect whose id matches, so a caller can keep a tagged effect attached to a
		/// moving object.
		/// </summary>
		public static void UpdateEffect(Vector3 updatedPos, int id)
		{
			foreach (Effect effect in effects)
			{
				if (effect.id == id)
				{
					effect.pos = updatedPos;
				}
			}
		}

		public static void AddSpeedEffect(Vector3 pos)
		{
			float size = 35;
			AddEffect(pos, EffectType.LightLong, size * 1.35f, 0);
			AddEffect(pos, EffectType.ItemStar, size * 2, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));
		}

		public static void AddRocketOrShipFlareAndSmoke(Vector3 pos, float size, float speed)
		{
			AddEffect(pos, EffectType.LightInstant, size, 0);

			// Smoke spawns every 15000/speed ms, capped at 500: speed 60 gives 250 ms, and zero or
			// negative speed gives 500 ms. The flare is LightInstant, so it lasts one frame and
			// needs this call each frame.
			int interval = (int)(speed > 0 ? 1 / speed * 1000 * 15 : 1000);
			if (interval > 500)
				interval = 500;
			if (ElapsedTime.EveryMs(interval))
				AddEffect(pos + RandomHelper.GetRandomVector3(-size * 0.275f, size * 0.275f), EffectType.Smoke, size, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));
		}

		public static void AddExplosion(Vector3 pos, float size)
		{
			AddEffect(pos, EffectType.SmallExplosion, size, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));
			AddEffect(pos, EffectType.ExplosionRing, size / 4, 0);
			AddEffect(pos, EffectType.LightLong, size * 2.5f, 0);
			// Emits size/2 smoke puffs after integer truncation, for example 5 for size 10,
			// scattered within ±size of pos on each axis.
			for (int x = 0; x < (int)size / 2; x++)
			{
				Vector3 randomPos = RandomHelper.GetRandomVector3(-size, size);
				AddEffect(pos + randomPos, EffectType.Smoke, size / 2.66f, 0);
			}
		}

		public static void AddHitExplosion(Vector3 pos, float size)
		{
			AddEffect(pos, EffectType.SmallExplosion, size, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));
			AddEffect(pos, EffectType.LightLong, size * 1.75f, 0);

			PlaySoundEffect(EffectSoundType.Explosion, 0.25f, pos);

			// Emits size/4 puffs after truncation, so a size below 4 gives none.
			for (int x = 0; x < (int)size / 4; x++)
			{
				Vector3 randomPos = RandomHelper.GetRandomVector3(-size, size);
				AddEffect(pos + randomPos, EffectType.Smoke, size / 1.66f, 0);
			}
		}

		public static void AddItemCollect(Vector3 pos)
		{
			float size = 125;

			AddEffect(pos, EffectType.ItemCollect, size * 1.5f / 8f, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));
			AddEffect(pos, EffectType.LightLong, size * 1.0f, 0);

			// 125/20 gives 6 puffs.
			for (int x = 0; x < (int)size / 20; x++)
			{
				Vector3 randomPos = RandomHelper.GetRandomVector3(-size, size);
				AddEffect(pos + randomPos, EffectType.Smoke, size / 3.0f, 0);
			}
		}

		public static void AddHealthItem(Vector3 pos)
		{
			float size = 75;
			AddEffect(pos, EffectType.LightLong, size * 1.35f, 0);
			AddEffect(pos + new Vector3(0, 2.5f, 0), EffectType.ItemHealth, size * 1.5f, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));

			PlaySoundEffect(EffectSoundType.Health);
		}

		public static void AddGravitronItem(Vector3 pos)
		{
			float size = 22.5f;
			AddEffect(pos, EffectType.LightLong, size * 1.35f, 0);
			AddEffect(pos, EffectType.ItemGravitron, size * 1f, (float)Math.PI);

			PlaySoundEffect(EffectSoundType.GravitronStart);
		}

		public static void AddGravitronItemLines(Vector3 pos)
		{
			float size = 25.5f;
			AddEffect(pos, EffectType.ItemStarLines, size / 8, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));
		}

		public static void AddStarItem(Vector3 pos)
		{
			float size = 45;
			AddEffect(pos, EffectType.LightLong, size * 1.35f, 0);
			AddEffect(pos, EffectType.ItemStar, size * 2, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));

			PlaySoundEffect(EffectSoundType.Speed);
		}

		public static void AddExtraRocketItem(Vector3 pos)
		{
			float size = 47.5f;
			AddEffect(pos, EffectType.LightLong, size * 1.35f, 0);
			AddEffect(pos, EffectType.ItemRocket, size * 2, 0);

			PlaySoundEffect(EffectSoundType.ExtraLife);
		}

		public static void AddBlackHoleEffect(Vector3 pos)
		{
			float size = 250f;
			// Adds three overlapping black hole layers at different offsets, sizes and spin rates,
			// plus a star cloud whose rotation follows MsTotal. All have zero lifetime, so this
			// needs calling every frame.
			AddEffect(pos + new Vector3(0, 0, 0), EffectType.BlackHole, size * 4.5f, 1f);
			AddEffect(pos + new Vector3(0, -10.0f,  45.0f), EffectType.BlackHole, size * 2.5f, 1.3f);
			AddEffect(pos + new Vector3(0,  11.0f, -52.0f), EffectType.BlackHole, size * 3.8f, 0.75f);
			AddEffect(pos, EffectType.SpaceScene02, size * 2f, ElapsedTime.MsTotal / 3494f);

			// Every 1750 ms adds a flash and a lines burst at a quarter of the size.
			if (ElapsedTime.EveryMs(1750))
			{
				size /= 4;
				AddEffect(pos, EffectType.LightLong, size * 1.35f, 0);
				AddEffect(pos, EffectType.ItemStarLines, size / 4, RandomHelper.GetRandomFloat(0, 2 * (float)Math.PI));
			}
		}

		static Color spaceCloudColor = Color.White;
		/// <summary>
		/// type 0 to 3 selects SpaceScene01 to SpaceScene04, and any other value gives
		/// SpaceScene05; the size is 555*scale. The color passes through the static
		/// spaceCloudColor, which AddEffect reads immediately.
		/// </summary>
		public static void AddSpaceCloud(Vector3 pos, int type, float scale, float rotation, Color color)
		{
			float size = 222 * scale;
			spaceCloudColor = color;
			AddEffect(pos,
				type == 0 ? EffectType.SpaceScene01 :
				type == 1 ? EffectType.SpaceScene02 :
				type == 2 ? EffectType.SpaceScene03 :
				type == 3 ? EffectType.SpaceScene04 : EffectType.SpaceScene05,
				size * 2.50f,
				rotation);
		}

		public static void AddHitEffect(Vector3 pos)
		{
			AddEffect(pos, EffectType.LightShort, 155, 0);
			AddEffect(pos, EffectType.Stars, 205, 0);
		}

		public static void AddGateEffect(Vector3 pos)
		{
			AddEffect(pos, EffectType.LightShort, 155, 0);
			AddEffect(pos, EffectType.GateEffect, 205, 0);

			// Add smoke
			float size = 150;
			// Four smoke puffs of size 50, each within ±150 units of pos on every axis.
			for (int x = 0; x < 4; x++)
			{
				Vector3 randomPos = RandomHelper.GetRandomVector3(-size, size);
				AddEffect(pos + randomPos, EffectType.Smoke, size / 3.0f, 0);
			}
		}

		public static void AddLightspeedEffect(Vector3 pos)
		{
			float size = 385;
			AddEffect(pos, EffectType.LightInstant, size * 0.78f, 0);
			AddEffect(pos, EffectType.LightSpeed, size, 0);
		}

	
		// Process all the effects
		public void HandleAllEffects()
		{
			// Any exception is logged and swallowed. If it happens mid-render, EndRendering, the
			// blending reset and the removals are skipped for that frame.
			try
			{
				Vector3 cameraPos = GraphicForm.CameraPos;

				foreach(Effect effect in effects)
				{
					// Distances must be fresh before sorting, and Render reads them again for
					// fading and removal.
					effect.CalcDistance(cameraPos);
				}

				// Sort before rendering, so the nearest effect is rendered last
				effects.Sort(CompareEffects);

				// Render all the effects
				Billboard.StartRendering();

				// We have to remove all effects after rendering
				// We can`t update the list, while we iterate through it :-(
				List<Effect> removeList = new List<Effect>();

				foreach (Effect effect in effects)
				{
					// If the render function returns true, we have to remove this effect
					if (effect.Render(cameraPos, this))
					{
						removeList.Add(effect);
					}
				}

				Billboard.EndRendering();
				// Blending is re-enabled after the billboard pass so later drawing starts from
				// alpha blending.
				GraphicForm.EnableAlphaBlending();

				// Remove all effects, which are finished or too far away
				foreach (Effect removeEffect in removeList)
				{
					// Removal happens after the loop, because changing the list during foreach
					// would throw.
					effects.Remove(removeEffect);
				}
			}
			catch (Exception ex)
			{
				Log.Write("Failed to render effects: " + ex.ToString());
			}
		}

		/// <summary>
		/// Clears the shared static list, dropping effects added from anywhere.
		/// </summary>
		public void KillAllEffects()
		{
			effects.Clear();
		}

		public static void ShowShieldEffect(float alpha)
		{
			// Starts the loop only when it is not already playing, so this can run every frame;
			// StopShieldEffectSound ends it.
			if (!shieldLoopSound.IsPlayingLooped)
			{
				shieldLoopSound.PlayLooped();
			}

			// Six sines and cosines with periods between 2π*1209 and 2π*1909 ms (about 7.6 to 12
			// seconds) wobble the coordinate arguments below out of step.
			float pulse1 = (float)Math.Sin((double)ElapsedTime.MsTotal / 1809);
			float pulse2 = (float)Math.Sin((double)ElapsedTime.MsTotal / 1409);
			float pulse3 = (float)Math.Sin((double)ElapsedTime.MsTotal / 1309);
			float pulse4 = (float)Math.Cos((double)ElapsedTime.MsTotal / 1709);
			float pulse5 = (float)Math.Cos((double)ElapsedTime.MsTotal / 1209);
			float pulse6 = (float)Math.Cos((double)ElapsedTime.MsTotal / 1909);

			// A steady drift of one unit per 2800 ms, with the second axis moving at 0.85 of that
			// rate.
			float scrollAmount = ElapsedTime.MsTotal / 2800.0f;

			GraphicForm.EnableAlphaBlending();
			// Additive blending (source alpha onto destination one) with the depth buffer off, so
			// the overlay only brightens the screen and is drawn over everything.
			GraphicForm.DirectXDevice.RenderState.SourceBlend = D3D.Blend.SourceAlpha;
			GraphicForm.DirectXDevice.RenderState.DestinationBlend = D3D.Blend.One;
			GraphicForm.DirectXDevice.RenderState.ZBufferEnable = false;

			Texture.currentlySelectedTexture = null;

			// Two full-screen layers with different offsets and pulse mixes, each scaled by
			// 0.3*alpha.
			shieldTexture.RenderOnScreen(
				GraphicForm.ResolutionRect,
				0 + scrollAmount + pulse1,
				0 + scrollAmount * 0.85f + pulse4,
				.95f + scrollAmount + pulse1 + pulse3 * 0.2f,
				.75f + scrollAmount * 0.85f + pulse4 * 1.10f + pulse6 * 0.15f,
				Color.White,
				0.3f * alpha);

			shieldTexture.RenderOnScreen(
				GraphicForm.ResolutionRect,
				0.5f + scrollAmount + pulse2,
				0.5f + scrollAmount * 0.85f + pulse5,
				1.45f + scrollAmount + pulse2 * 1.10f + pulse3 * 0.10f,
				1.35f + scrollAmount * 0.85f + pulse5 + pulse6 * 0.075f,
				Color.White,
				0.3f * alpha);

			// Restores the standard blending after the additive overlay.
			GraphicForm.EnableAlphaBlending();
		}

		public static void StopShieldEffectSound()
		{
			// Stops the loop only if it is playing, so calling this repeatedly does nothing extra.
			if (shieldLoopSound.IsPlayingLooped)
			{
				shieldLoopSound.Stop();
			}
		}
	}
}
