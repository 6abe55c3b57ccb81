using Microsoft.DirectX;
using RocketRacer.Graphics;

namespace RocketRacer.Game.Gates
{
	/// <summary>
	/// Lets the player pass the gates of the current level.
	/// </summary>
	public static class GateManager
	{
		/// <summary>
		/// Set by the mission.
		/// </summary>
		public static GameAsteroidManager asteroidManager = null;

		/// <summary>
		/// How long a used key is kept after passing its key gate.
		/// </summary>
		const int KeyRemoveTimeMs = 1500;

		/// <summary>
		/// Index into GameAsteroidManager.GateSoundFilenames for gate slots 0 to 8: normal Hit,
		/// speed GateSpeed, teleporter Hit2, arcade Hit3, key Hit4.
		/// </summary>
		static readonly int[] GateSoundIndices = new int[] { 0, 5, 1, 2, 2, 2, 3, 3, 3 };

		/// <summary>
		/// Passes every active gate (slots 0 to 8) the camera is within Size of. Key gates need their key.
		/// </summary>
		public static void Update()
		{
			// No gate is passed by a player who died this frame
			if (asteroidManager == null || Player.health <= 0f)
				return;
			Vector3 cameraPos = GraphicForm.CameraPos;
			for (int slot = 0; slot < 9; slot++)
			{
				foreach (Gate gate in asteroidManager.gates[slot])
				{
					if (!gate.Active || (gate.Position - cameraPos).Length() > gate.Size)
						continue;
					bool isKeyGate = slot >= (int)GateType.KeyGate01;
					if (isKeyGate && !Player.gotKey[slot - (int)GateType.KeyGate01])
						continue;
					if (gate.TimeBonusInSec > 0)
						Player.AddPlayTimeInSeconds(gate.TimeBonusInSec);
					if (slot == (int)GateType.SpeedGate)
						Player.speedGateTimeout = Player.MaxSpeedGateTimeout;
					if (isKeyGate)
						Player.remToRemoveKey[slot - (int)GateType.KeyGate01] = KeyRemoveTimeMs;
					asteroidManager.gateSounds[GateSoundIndices[slot]].Play();
					EffectManager.AddGateEffect(gate.Position);
					gate.Active = false;
				}
			}
		}
	}
}
