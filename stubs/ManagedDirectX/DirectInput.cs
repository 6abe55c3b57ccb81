// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.DirectInput): keyboard and mouse state taken from the window's key and mouse events.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput {
	/// <summary>
	/// Key codes, same values as System.Windows.Forms.Keys.
	/// </summary>
	public enum Key {
		/// <summary>
		/// Real DirectInput key codes are keyboard scan codes, where Escape is 1. Here they take
		/// virtual-key values, so a Keys code casts straight to a Key.
		/// </summary>
		Escape = 27, Space = 32, LeftArrow = 37, UpArrow = 38, RightArrow = 39, DownArrow = 40,
		D1 = 49, D2, D3, D4, D5, D6, D7, D8, D9,
		A = 65, B, C, D, E, F,
		S = 83, W = 87
	}

	public static class SystemGuid {
		public static readonly Guid Keyboard = new Guid("6F1D2B61-D5A0-11CF-BFC7-444553540000");
		public static readonly Guid Mouse = new Guid("6F1D2B60-D5A0-11CF-BFC7-444553540000");
	}

	[Flags]
	public enum CooperativeLevelFlags { Exclusive = 1, NonExclusive = 2, Foreground = 4, Background = 8 }

	public class KeyboardState {
		private Dictionary<Key, bool> keysDown;

		internal KeyboardState(Dictionary<Key, bool> keysDown) {
			this.keysDown = keysDown;
		}

		public bool this[Key key] {
			get { return keysDown.ContainsKey(key); }
		}
	}

	public struct MouseState {
		public int X, Y, Z;
		private byte[] buttons;

		internal MouseState(int x, int y, int z, byte[] buttons) {
			X = x;
			Y = y;
			Z = z;
			this.buttons = buttons;
		}

		/// <summary>
		/// 4 entries (left, right, middle, unused), 0x80 when down.
		/// </summary>
		public byte[] GetMouseButtons() {
			if (buttons == null)
				return new byte[4];
			return (byte[])buttons.Clone();
		}
	}

	/// <summary>
	/// Keyboard or mouse bound to a window by SetCooperativeLevel.
	/// </summary>
	public class Device : IDisposable {
		private const byte ButtonDown = 0x80;

		private Control control;
		private Dictionary<Key, bool> keysDown = new Dictionary<Key, bool>();
		private byte[] buttons = new byte[4];
		private int moveX, moveY, moveZ;
		private bool hasLastPosition;
		private int lastX, lastY;

		public Device(Guid deviceGuid) {
		}

		public void SetCooperativeLevel(Control control, CooperativeLevelFlags flags) {
			Unhook();
			this.control = control;
			control.KeyDown += new KeyEventHandler(OnKeyDown);
			control.KeyUp += new KeyEventHandler(OnKeyUp);
			control.MouseMove += new MouseEventHandler(OnMouseMove);
			control.MouseDown += new MouseEventHandler(OnMouseDown);
			control.MouseUp += new MouseEventHandler(OnMouseUp);
			control.MouseWheel += new MouseEventHandler(OnMouseWheel);
			Form form = control as Form;
			if (form != null) {
				// Keys reach the form even when a child control has the focus
				form.KeyPreview = true;
				form.Deactivate += new EventHandler(OnDeactivate);
			}
		}

		/// <summary>
		/// Real devices must be acquired before their state is read and throw when they are not.
		/// Here reads work without Acquire, because SetCooperativeLevel already hooked the window
		/// events.
		/// </summary>
		public void Acquire() {
		}

		public KeyboardState GetCurrentKeyboardState() {
			return new KeyboardState(new Dictionary<Key, bool>(keysDown));
		}

		/// <summary>
		/// Movement since the last read (then reset), buttons as now.
		/// </summary>
		public MouseState CurrentMouseState {
			get {
				MouseState state = new MouseState(moveX, moveY, moveZ, (byte[])buttons.Clone());
				moveX = moveY = moveZ = 0;
				return state;
			}
		}

		public void Dispose() {
			Unhook();
		}

		private void Unhook() {
			if (control == null)
				return;
			control.KeyDown -= new KeyEventHandler(OnKeyDown);
			control.KeyUp -= new KeyEventHandler(OnKeyUp);
			control.MouseMove -= new MouseEventHandler(OnMouseMove);
			control.MouseDown -= new MouseEventHandler(OnMouseDown);
			control.MouseUp -= new MouseEventHandler(OnMouseUp);
			control.MouseWheel -= new MouseEventHandler(OnMouseWheel);
			Form form = control as Form;
			if (form != null)
				form.Deactivate -= new EventHandler(OnDeactivate);
			control = null;
		}

		private void OnKeyDown(object sender, KeyEventArgs e) {
			keysDown[(Key)(int)e.KeyCode] = true;
		}

		private void OnKeyUp(object sender, KeyEventArgs e) {
			keysDown.Remove((Key)(int)e.KeyCode);
		}

		private void OnMouseMove(object sender, MouseEventArgs e) {
			if (hasLastPosition) {
				moveX += e.X - lastX;
				moveY += e.Y - lastY;
			}
			lastX = e.X;
			lastY = e.Y;
			hasLastPosition = true;
		}

		private void OnMouseDown(object sender, MouseEventArgs e) {
			SetButton(e.Button, ButtonDown);
		}

		private void OnMouseUp(object sender, MouseEventArgs e) {
			SetButton(e.Button, 0);
		}

		private void OnMouseWheel(object sender, MouseEventArgs e) {
			moveZ += e.Delta;
		}

		private void SetButton(MouseButtons button, byte value) {
			if (button == MouseButtons.Left)
				buttons[0] = value;
			else if (button == MouseButtons.Right)
				buttons[1] = value;
			else if (button == MouseButtons.Middle)
				buttons[2] = value;
		}

		private void OnDeactivate(object sender, EventArgs e) {
			keysDown.Clear();
			buttons = new byte[4];
			hasLastPosition = false;
		}
	}
}
