/*
 * Draws textured quads in world space as two-triangle strips with one colour on all four corners.
 * Camera-facing overloads take their right and up axes from the inverse view matrix,
 * RenderOnGround takes them from the caller, and RenderLaser builds a sideways axis across the
 * beam; every path ends in Draw, which sets the blend factors, selects the texture and draws.
 * StartRendering saves four render states in static fields and EndRendering writes them back, so
 * the two must be paired and not nested, or a second StartRendering overwrites the saved values.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using D3D = Microsoft.DirectX.Direct3D;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Textured quads in 3D, facing the camera or lying on given axes.
	/// Call StartRendering before and EndRendering after.
	/// </summary>
	public static class Billboard
	{
		/// <summary>
		/// Draw maps NormalAlphaBlending to SourceAlpha over InvSourceAlpha, AdditiveEffect to
		/// SourceAlpha plus One, and LightEffect, like any other value, to One plus One.
		/// </summary>
		public enum BlendMode
		{
			NormalAlphaBlending,
			AdditiveEffect,
			LightEffect,
		}

		/// <summary>
		/// Unit axes for RenderOnGround; vecGroundRight with vecGroundDepth gives a quad flat in
		/// the XZ plane.
		/// </summary>
		public static readonly Vector3 vecGroundRight = new Vector3(1, 0, 0);
		public static readonly Vector3 vecGroundUp = new Vector3(0, 1, 0);
		public static readonly Vector3 vecGroundDepth = new Vector3(0, 0, 1);

		// Render states saved by StartRendering
		static bool oldZBufferEnable;
		static bool oldAlphaBlendEnable;
		/// <summary>
		/// Draw changes the blend factors for each quad, so they are saved here to be put back by
		/// EndRendering.
		/// </summary>
		static Blend oldSourceBlend;
		static Blend oldDestinationBlend;

		/// <summary>
		/// Depth buffer off, alpha blending on, world matrix identity.
		/// </summary>
		public static void StartRendering()
		{
			RenderStateManager renderState = GraphicForm.DirectXDevice.RenderState;
			oldZBufferEnable = renderState.ZBufferEnable;
			oldAlphaBlendEnable = renderState.AlphaBlendEnable;
			oldSourceBlend = renderState.SourceBlend;
			oldDestinationBlend = renderState.DestinationBlend;
			// The device has no separate z write state, the sorted quads are drawn without depth
			renderState.ZBufferEnable = false;
			renderState.AlphaBlendEnable = true;
			// The vertices are already in world coordinates, so any world transform left from an
			// earlier model would move every quad.
			GraphicForm.WorldMatrix = Matrix.Identity;
		}

		/// <summary>
		/// Restore the render states of StartRendering.
		/// </summary>
		public static void EndRendering()
		{
			RenderStateManager renderState = GraphicForm.DirectXDevice.RenderState;
			renderState.ZBufferEnable = oldZBufferEnable;
			renderState.AlphaBlendEnable = oldAlphaBlendEnable;
			renderState.SourceBlend = oldSourceBlend;
			renderState.DestinationBlend = oldDestinationBlend;
		}

		public static void Render(AnimatedTexture texture, int animationFrame, BlendMode blendMode,
			Vector3 pos, float size, float rotation, Color color)
		{
			// GetTexture clamps the frame, and an animation without frames returns null, so
			// nothing is drawn.
			Texture frame = texture.GetTexture(animationFrame);
			if (frame != null)
				Render(frame.D3DTexture, blendMode, pos, size, rotation, color);
		}

		public static void Render(D3D.Texture texture, BlendMode blendMode, Vector3 pos,
			float size, Color color)
		{
			Render(texture, blendMode, pos, size, 0, color);
		}

		/// <summary>
		/// Quad facing the camera, size is half its side.
		/// </summary>
		public static void Render(D3D.Texture texture, BlendMode blendMode, Vector3 pos,
			float size, float rotation, Color color)
		{
			// Rows one and two of the inverse view matrix are the camera's right and up axes in
			// world space, which keeps the quad parallel to the screen.
			Matrix invView = GraphicForm.InverseViewMatrix;
			RenderQuad(texture, blendMode, pos, size, rotation, color,
				new Vector3(invView.M11, invView.M12, invView.M13),
				new Vector3(invView.M21, invView.M22, invView.M23));
		}

		public static void Render(Texture texture, Vector3 pos, float size, float rotation,
			Color color)
		{
			Render(texture.D3DTexture, BlendMode.NormalAlphaBlending, pos, size, rotation, color);
		}

		/// <summary>
		/// Quad lying on the plane of vecRight and vecUp.
		/// </summary>
		public static void RenderOnGround(D3D.Texture texture, BlendMode blendMode, Vector3 pos,
			float size, float rotation, Color color, Vector3 vecRight, Vector3 vecUp)
		{
			RenderQuad(texture, blendMode, pos, size, rotation, color, vecRight, vecUp);
		}

		public static void RenderOnGround(Texture texture, Vector3 pos, float size,
			float rotation, Color color, Vector3 vecRight, Vector3 vecUp)
		{
			RenderQuad(texture.D3DTexture, BlendMode.NormalAlphaBlending, pos, size, rotation,
				color, vecRight, vecUp);
		}

		/// <summary>
		/// Additive quad of the given width from startPos to endPos, turned to the camera.
		/// </summary>
		public static void RenderLaser(Texture texture, Vector3 startPos, Vector3 endPos,
			float width, Color color)
		{
			Vector3 toCamera = GraphicForm.CameraPos - (startPos + endPos) * 0.5f;
			// Perpendicular to both the beam and the line to the camera, so the flat face of the
			// beam turns toward the viewer.
			Vector3 side = Vector3.Cross(endPos - startPos, toCamera);
			side.Normalize();
			// Half the width on each side of the axis gives the full width.
			side = side * (width / 2);
			int col = color.ToArgb();
			CustomVertex.PositionColoredTextured[] vertices =
				new CustomVertex.PositionColoredTextured[] {
				Vertex(startPos - side, col, 0, 0),
				Vertex(endPos - side, col, 1, 0),
				Vertex(startPos + side, col, 0, 1),
				Vertex(endPos + side, col, 1, 1),
			};
			Draw(texture.D3DTexture, BlendMode.AdditiveEffect, vertices);
		}

		/// <summary>
		/// Quad at pos along right and up (rotated by rotation in their plane).
		/// </summary>
		static void RenderQuad(D3D.Texture texture, BlendMode blendMode, Vector3 pos,
			float size, float rotation, Color color, Vector3 vecRight, Vector3 vecUp)
		{
			float cos = (float)Math.Cos(rotation);
			float sin = (float)Math.Sin(rotation);
			// Turns both axes by rotation within their plane; for rotation = π/2, right becomes
			// vecUp * size and up becomes -vecRight * size.
			Vector3 right = (vecRight * cos + vecUp * sin) * size;
			Vector3 up = (vecUp * cos - vecRight * sin) * size;
			int col = color.ToArgb();
			CustomVertex.PositionColoredTextured[] vertices =
				new CustomVertex.PositionColoredTextured[] {
				Vertex(pos - right + up, col, 0, 0),
				Vertex(pos + right + up, col, 1, 0),
				Vertex(pos - right - up, col, 0, 1),
				Vertex(pos + right - up, col, 1, 1),
			};
			Draw(texture, blendMode, vertices);
		}

		static CustomVertex.PositionColoredTextured Vertex(Vector3 pos, int color,
			float u, float v)
		{
			return new CustomVertex.PositionColoredTextured(pos.X, pos.Y, pos.Z, color, u, v);
		}

		static void Draw(D3D.Texture texture, BlendMode blendMode,
			CustomVertex.PositionColoredTextured[] vertices)
		{
			// With no texture, nothing is drawn and the blend states stay as they were.
			if (texture == null)
				return;
			Device device = GraphicForm.DirectXDevice;
			if (blendMode == BlendMode.NormalAlphaBlending)
			{
				device.RenderState.SourceBlend = Blend.SourceAlpha;
				device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			}
			else if (blendMode == BlendMode.AdditiveEffect)
			{
				device.RenderState.SourceBlend = Blend.SourceAlpha;
				device.RenderState.DestinationBlend = Blend.One;
			}
			else
			{
				device.RenderState.SourceBlend = Blend.One;
				device.RenderState.DestinationBlend = Blend.One;
			}
			Texture.Select(texture);
			device.VertexFormat = CustomVertex.PositionColoredTextured.Format;
			// Four strip vertices make two triangles.
			device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, vertices);
		}
	}
}
