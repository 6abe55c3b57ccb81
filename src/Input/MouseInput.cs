using System;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;

namespace RocketRacer.Input
{
	/// <summary>
	/// DirectInput mouse: left button and movement, read once per frame by Update.
	/// </summary>
	public class MouseInput
	{
		Device device;
		bool leftButtonPressed = false;
		bool leftButtonPressedLastFrame = false;
		int xMovement = 0;
		int yMovement = 0;

		public MouseInput(Control window)
		{
			device = new Device(SystemGuid.Mouse);
			device.SetCooperativeLevel(window, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background);
			device.Acquire();
		}

		public void Update()
		{
			MouseState state = device.CurrentMouseState;
			xMovement = state.X;
			yMovement = state.Y;
			leftButtonPressedLastFrame = leftButtonPressed;
			leftButtonPressed = (state.GetMouseButtons()[0] & 0x80) != 0;
		}

		public bool LeftButtonPressed
		{
			get { return leftButtonPressed; }
		}

		/// <summary>
		/// True only in the frame the left button went down.
		/// </summary>
		public bool LeftButtonNowPressed
		{
			get { return leftButtonPressed && !leftButtonPressedLastFrame; }
		}

		public int XMovement
		{
			get { return xMovement; }
		}

		public int YMovement
		{
			get { return yMovement; }
		}
	}
}
