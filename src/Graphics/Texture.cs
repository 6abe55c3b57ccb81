using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX.Direct3D;
using RocketRacer.Helpers;
using D3D = Microsoft.DirectX.Direct3D;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Texture from the textures folder, drawn on screen as a quad.
	/// A missing file leaves D3DTexture null and drawing does nothing.
	/// </summary>
	public class Texture
	{
		/// <summary>
		/// Texture set on stage 0, to skip setting it again.
		/// </summary>
		public static D3D.Texture currentlySelectedTexture = null;

		string filename;
		D3D.Texture d3dTexture = null;
		int width = 0;
		int height = 0;
		bool hasAlphaPixels = false;

		/// <summary>
		/// Load texture, filename is relative to the textures directory (or absolute).
		/// </summary>
		public Texture(string setFilename)
		{
			filename = setFilename;
			try
			{
				d3dTexture = TextureLoader.FromFile(GraphicForm.DirectXDevice,
					Path.Combine(Directories.TexturesDirectory, filename));
				SurfaceDescription description = d3dTexture.GetLevelDescription(0);
				width = description.Width;
				height = description.Height;
				hasAlphaPixels = description.Format == Format.A8R8G8B8 ||
					description.Format == Format.Dxt3 ||
					description.Format == Format.Dxt5;
			}
			catch (Exception ex)
			{
				d3dTexture = null;
				width = 0;
				height = 0;
				Log.Write("Failed to load texture " + filename + ": " + ex.Message);
			}
		}

		public string Filename
		{
			get { return filename; }
		}

		public D3D.Texture D3DTexture
		{
			get { return d3dTexture; }
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		public bool HasAlphaPixels
		{
			get { return hasAlphaPixels; }
		}

		/// <summary>
		/// Set a texture on stage 0 (if not already set).
		/// </summary>
		public static void Select(D3D.Texture texture)
		{
			if (currentlySelectedTexture != texture)
			{
				GraphicForm.DirectXDevice.SetTexture(0, texture);
				currentlySelectedTexture = texture;
			}
		}

		/// <summary>
		/// Draw the pixelRect part of the texture into rect.
		/// </summary>
		public void RenderOnScreen(Rectangle rect, Rectangle pixelRect)
		{
			if (d3dTexture == null)
				return;
			RenderOnScreen(rect,
				pixelRect.Left / (float)width, pixelRect.Top / (float)height,
				pixelRect.Right / (float)width, pixelRect.Bottom / (float)height,
				Color.White, 1.0f);
		}

		/// <summary>
		/// Draw the whole texture into rect.
		/// </summary>
		public void RenderOnScreen(Rectangle rect, Color color, float alpha)
		{
			RenderOnScreen(rect, 0, 0, 1, 1, color, alpha);
		}

		/// <summary>
		/// Draw the texture into rect with the given texture coordinates.
		/// </summary>
		public void RenderOnScreen(Rectangle rect, float u1, float v1, float u2, float v2,
			Color color, float alpha)
		{
			if (d3dTexture == null)
				return;
			int col = ColorWithAlpha(color, alpha).ToArgb();
			CustomVertex.TransformedColoredTextured[] vertices =
				new CustomVertex.TransformedColoredTextured[] {
				new CustomVertex.TransformedColoredTextured(rect.Left, rect.Top, 0, 1, col, u1, v1),
				new CustomVertex.TransformedColoredTextured(rect.Right, rect.Top, 0, 1, col, u2, v1),
				new CustomVertex.TransformedColoredTextured(rect.Left, rect.Bottom, 0, 1, col, u1, v2),
				new CustomVertex.TransformedColoredTextured(rect.Right, rect.Bottom, 0, 1, col, u2, v2),
			};
			DrawVertices(vertices);
		}

		/// <summary>
		/// Draw a quad reaching size pixels from pos in each direction, rotated around pos.
		/// </summary>
		public void RenderOnScreenWithRotation(Point pos, float size, float rotation,
			float u1, float v1, float u2, float v2, Color color, float alpha)
		{
			if (d3dTexture == null)
				return;
			int col = ColorWithAlpha(color, alpha).ToArgb();
			float cos = (float)Math.Cos(rotation);
			float sin = (float)Math.Sin(rotation);
			// Corners top left, top right, bottom left, bottom right
			float[] dx = new float[] { -size, size, -size, size };
			float[] dy = new float[] { -size, -size, size, size };
			float[] u = new float[] { u1, u2, u1, u2 };
			float[] v = new float[] { v1, v1, v2, v2 };
			CustomVertex.TransformedColoredTextured[] vertices =
				new CustomVertex.TransformedColoredTextured[4];
			for (int i = 0; i < 4; i++)
				vertices[i] = new CustomVertex.TransformedColoredTextured(
					pos.X + dx[i] * cos - dy[i] * sin,
					pos.Y + dx[i] * sin + dy[i] * cos,
					0, 1, col, u[i], v[i]);
			DrawVertices(vertices);
		}

		void DrawVertices(CustomVertex.TransformedColoredTextured[] vertices)
		{
			Select(d3dTexture);
			GraphicForm.DirectXDevice.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
			GraphicForm.DirectXDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, vertices);
		}

		/// <summary>
		/// Color with its alpha from alpha (clamped to 0..1).
		/// </summary>
		internal static Color ColorWithAlpha(Color color, float alpha)
		{
			int a = (int)(alpha * 255);
			if (a < 0)
				a = 0;
			if (a > 255)
				a = 255;
			return Color.FromArgb(a, color);
		}

		public void Dispose()
		{
			if (d3dTexture == null)
				return;
			if (currentlySelectedTexture == d3dTexture)
				currentlySelectedTexture = null;
			d3dTexture.Dispose();
			d3dTexture = null;
		}
	}
}
