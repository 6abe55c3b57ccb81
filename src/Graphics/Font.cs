using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Screen text with a D3DX font, plus a smaller font (2/3 height) for labels.
	/// </summary>
	public class Font
	{
		Microsoft.DirectX.Direct3D.Font d3dFont;
		Microsoft.DirectX.Direct3D.Font smallD3DFont;

		public Font(string familyName, int height)
		{
			d3dFont = new Microsoft.DirectX.Direct3D.Font(GraphicForm.DirectXDevice,
				new System.Drawing.Font(familyName, height));
			smallD3DFont = new Microsoft.DirectX.Direct3D.Font(GraphicForm.DirectXDevice,
				new System.Drawing.Font(familyName, height * 2 / 3));
		}

		/// <summary>
		/// Text with its top left at x, y.
		/// </summary>
		public void WriteText(int x, int y, string text)
		{
			d3dFont.DrawText(null, text, new Rectangle(x, y, 0, 0),
				DrawTextFormat.Left | DrawTextFormat.Top | DrawTextFormat.NoClip, Color.White);
		}

		/// <summary>
		/// Text centred on x, y.
		/// </summary>
		public void WriteTextCentered(int x, int y, string text)
		{
			d3dFont.DrawText(null, text, RectAround(x, y), CenteredFormat, Color.White);
		}

		/// <summary>
		/// Small text centred on x, y, alpha from 0 to 1.
		/// </summary>
		public void WriteSmallTextCentered(int x, int y, string text, float alpha)
		{
			smallD3DFont.DrawText(null, text, RectAround(x, y), CenteredFormat,
				Texture.ColorWithAlpha(Color.White, alpha));
		}

		const DrawTextFormat CenteredFormat =
			DrawTextFormat.Center | DrawTextFormat.VerticalCenter | DrawTextFormat.NoClip;

		/// <summary>
		/// Screen sized rectangle with its centre at x, y.
		/// </summary>
		static Rectangle RectAround(int x, int y)
		{
			Size resolution = GraphicForm.Resolution;
			return new Rectangle(x - resolution.Width / 2, y - resolution.Height / 2,
				resolution.Width, resolution.Height);
		}
	}
}
