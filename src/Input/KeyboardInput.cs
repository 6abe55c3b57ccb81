using System;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;

namespace RocketRacer.Input
{
	/// <summary>
	/// DirectInput keyboard, read once per frame by Update.
	/// </summary>
	public class KeyboardInput
	{
		Device device;
		KeyboardState state;
		bool escapeLastFrame = false;
		bool spaceLastFrame = false;

		public KeyboardInput(Control window)
		{
			device = new Device(SystemGuid.Keyboard);
			device.SetCooperativeLevel(window, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background);
			device.Acquire();
			state = device.GetCurrentKeyboardState();
		}

		public void Update()
		{
			escapeLastFrame = Escape;
			spaceLastFrame = state[Key.Space];
			state = device.GetCurrentKeyboardState();
		}

		/// <summary>
		/// Keys down at the last Update.
		/// </summary>
		public KeyboardState State
		{
			get { return state; }
		}

		public bool Escape
		{
			get { return state[Key.Escape]; }
		}

		public bool EscapeJustPressed
		{
			get { return Escape && !escapeLastFrame; }
		}

		public bool SpaceJustPressed
		{
			get { return state[Key.Space] && !spaceLastFrame; }
		}
	}
}
