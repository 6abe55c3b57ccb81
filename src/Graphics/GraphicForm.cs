using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RocketRacer.Helpers;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Game window: owns the Direct3D device, the camera matrices and the frame loop.
	/// </summary>
	public class GraphicForm : Form
	{
		static Device device = null;
		static Size resolution = new Size(1024, 768);
		static Matrix viewMatrix = Matrix.Identity;
		static Matrix inverseViewMatrix = Matrix.Identity;
		static Matrix projectionMatrix = Matrix.Identity;

		public GraphicForm()
		{
			Text = "RocketRacer";
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			StartPosition = FormStartPosition.Manual;
			Location = new Point(0, 0);
			ClientSize = resolution;

			PresentParameters presentParams = new PresentParameters();
			presentParams.Windowed = true;
			presentParams.SwapEffect = SwapEffect.Discard;
			presentParams.EnableAutoDepthStencil = true;
			presentParams.AutoDepthStencilFormat = DepthFormat.D16;
			device = new Device(0, DeviceType.Hardware, this,
				CreateFlags.SoftwareVertexProcessing, presentParams);

			projectionMatrix = Matrix.PerspectiveFovLH((float)Math.PI / 4,
				(float)resolution.Width / resolution.Height, 10, 25000);
			device.Transform.Projection = projectionMatrix;
			ViewMatrix = Matrix.Identity;
		}

		public static Device DirectXDevice
		{
			get { return device; }
		}

		public static Size Resolution
		{
			get { return resolution; }
		}

		public static Rectangle ResolutionRect
		{
			get { return new Rectangle(0, 0, resolution.Width, resolution.Height); }
		}

		/// <summary>
		/// Camera position, the translation part of the inverse view matrix.
		/// </summary>
		public static Vector3 CameraPos
		{
			get
			{
				return new Vector3(inverseViewMatrix.M41, inverseViewMatrix.M42,
					inverseViewMatrix.M43);
			}
		}

		public static Matrix ViewMatrix
		{
			get { return viewMatrix; }
			set
			{
				viewMatrix = value;
				inverseViewMatrix = Matrix.Invert(value);
				if (device != null)
					device.Transform.View = value;
			}
		}

		public static Matrix InverseViewMatrix
		{
			get { return inverseViewMatrix; }
		}

		public static Matrix ProjectionMatrix
		{
			get { return projectionMatrix; }
		}

		public static Matrix WorldMatrix
		{
			set { device.Transform.World = value; }
		}

		/// <summary>
		/// Normal alpha blending: source alpha over the inverse source alpha.
		/// </summary>
		public static void EnableAlphaBlending()
		{
			device.RenderState.AlphaBlendEnable = true;
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
		}

		/// <summary>
		/// Screen position of a 3D point (view and projection, then to pixels).
		/// </summary>
		public static Point Convert3DPointTo2D(Vector3 point)
		{
			Vector3 v = Vector3.TransformCoordinate(point, viewMatrix * projectionMatrix);
			return new Point(
				(int)((v.X + 1) * resolution.Width / 2),
				(int)((1 - v.Y) * resolution.Height / 2));
		}

		public static bool IsInFrontOfCamera(Vector3 point)
		{
			return Vector3.TransformCoordinate(point, viewMatrix).Z > 0;
		}

		/// <summary>
		/// Input, clear, render and present one frame.
		/// </summary>
		public void RenderFrame()
		{
			UpdateInput();
			device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.Black, 1.0f, 0);
			device.BeginScene();
			Render();
			device.EndScene();
			device.Present();
		}

		protected virtual void UpdateInput()
		{
		}

		protected virtual void Render()
		{
		}

		/// <summary>
		/// Frame loop until the window is closed.
		/// </summary>
		public void Run()
		{
			Show();
			while (Created)
			{
				ElapsedTime.Update();
				RenderFrame();
				Application.DoEvents();
			}
		}
	}
}
