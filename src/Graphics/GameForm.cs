/*
 * Adds input and sound to the graphic form: the constructor creates the mouse, keyboard and sound
 * device, and UpdateInput polls mouse, keyboard and XInput.
 */
using System;
using RocketRacer.Input;
using RocketRacer.Sounds;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Graphic form with mouse, keyboard, gamepad and the sound device.
	/// </summary>
	public class GameForm : GraphicForm
	{
		/// <summary>
		/// Static so screens read them through GameForm.Mouse and GameForm.Keyboard; both stay null
		/// until a GameForm has been constructed.
		/// </summary>
		static MouseInput mouse = null;
		static KeyboardInput keyboard = null;

		public GameForm()
		{
			mouse = new MouseInput(this);
			keyboard = new KeyboardInput(this);
			Sample.CreateSoundDevice(this);
		}

		public static MouseInput Mouse
		{
			get { return mouse; }
		}

		public static KeyboardInput Keyboard
		{
			get { return keyboard; }
		}

		protected override void UpdateInput()
		{
			mouse.Update();
			keyboard.Update();
			XInput.Update();
		}
	}
}
