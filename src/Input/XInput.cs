/*
 * Polls controller 0 in Update and keeps its button bits and a four-way stick direction, together
 * with the A button and direction from the previous Update, so callers can detect new presses and
 * stick moves. A failed call or a missing library gives an all-zero state, and once the library is
 * found missing it is not called again.
 */
using System;
using System.Runtime.InteropServices;

namespace RocketRacer.Input
{
	/// <summary>
	/// Xbox 360 gamepad 0 through XInput, read once per frame by Update.
	/// A missing pad (or xinput1_3.dll) counts as nothing pressed.
	/// </summary>
	public static class XInput
	{
		public enum JoystickDir
		{
			None,
			Left,
			Right,
			Up,
			Down,
		}

		/// <summary>
		/// Field order and sizes follow the native XINPUT_STATE layout (packet number, then gamepad
		/// data), which the sequential layout keeps for marshalling.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct XInputState
		{
			public uint dwPacketNumber;
			public ushort wButtons;
			public byte bLeftTrigger;
			public byte bRightTrigger;
			public short sThumbLX;
			public short sThumbLY;
			public short sThumbRX;
			public short sThumbRY;
		}

		[DllImport("xinput1_3.dll")]
		static extern int XInputGetState(int dwUserIndex, ref XInputState state);

		const int ButtonA = 0x1000;
		const int ButtonB = 0x2000;
		const int ButtonBack = 0x0020;
		/// <summary>
		/// Stick values from -7849 to 7849 give no direction.
		/// </summary>
		const int ThumbDeadZone = 7849;

		static bool dllMissing = false;
		static int buttons = 0;
		static bool aButtonLastFrame = false;
		static JoystickDir joystick = JoystickDir.None;
		static JoystickDir joystickLastFrame = JoystickDir.None;

		public static void Update()
		{
			// Saved before the new read, so the NowPressed and LastFrame properties compare
			// against the previous Update.
			aButtonLastFrame = AButton;
			joystickLastFrame = joystick;

			XInputState state = new XInputState();
			// Starts non-zero, so a skipped call counts as a failure and the state is cleared.
			int result = 1;
			if (!dllMissing)
			{
				try
				{
					result = XInputGetState(0, ref state);
				}
				catch (DllNotFoundException)
				{
					dllMissing = true;
				}
				catch (EntryPointNotFoundException)
				{
					dllMissing = true;
				}
			}
			// XInputGetState returns 0 on success; any other result, for example when no pad is
			// connected, zeroes all buttons and axes.
			if (result != 0)
				state = new XInputState();

			buttons = state.wButtons;
			// The larger stick axis wins, +Y is up
			int x = state.sThumbLX;
			int y = state.sThumbLY;
			// With x 10000 and y -20000 the result is Down, because |y| is larger and below -7849;
			// with x 5000 and y 3000 it is None, because x wins but stays inside the dead zone.
			if (Math.Abs(x) >= Math.Abs(y))
				joystick = x > ThumbDeadZone ? JoystickDir.Right : x < -ThumbDeadZone ? JoystickDir.Left : JoystickDir.None;
			else
				joystick = y > ThumbDeadZone ? JoystickDir.Up : y < -ThumbDeadZone ? JoystickDir.Down : JoystickDir.None;
		}

		public static bool AButton
		{
			get { return (buttons & ButtonA) != 0; }
		}

		/// <summary>
		/// True only in the frame A went down.
		/// </summary>
		public static bool AButtonNowPressed
		{
			get { return AButton && !aButtonLastFrame; }
		}

		public static bool WasAButtonPressedLastFrame
		{
			get { return aButtonLastFrame; }
		}

		public static bool BButton
		{
			get { return (buttons & ButtonB) != 0; }
		}

		public static bool BackButton
		{
			get { return (buttons & ButtonBack) != 0; }
		}

		public static JoystickDir Joystick
		{
			get { return joystick; }
		}

		public static JoystickDir JoystickLastFrame
		{
			get { return joystickLastFrame; }
		}
	}
}
