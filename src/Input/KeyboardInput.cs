/*
 * Polls a DirectInput keyboard and keeps the previous poll, so key-down checks read the current
 * state and just-pressed checks compare it with the one before. Update must run once per frame
 * before the properties are read.
 */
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
		KeyboardState lastState;

		public KeyboardInput(Control window)
		{
			device = new Device(SystemGuid.Keyboard);
			device.SetCooperativeLevel(window, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background);
			device.Acquire();
			state = device.GetCurrentKeyboardState();
			// Starting lastState equal to state keeps a key that is already held at creation from
			// counting as just pressed.
			lastState = state;
		}

		public void Update()
		{
			// Copied before polling, so a just-pressed flag stays true for one Update only.
			lastState = state;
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
			get { return Escape && !lastState[Key.Escape]; }
		}

		public bool SpaceJustPressed
		{
			get { return state[Key.Space] && !lastState[Key.Space]; }
		}
	}
}
