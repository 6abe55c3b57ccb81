// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D and D3DX): keeps device state, reads DDS headers and effect files, draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D {
	public enum DeviceType { Hardware }
	public enum CreateFlags { SoftwareVertexProcessing }
	public enum SwapEffect { Discard }
	public enum DepthFormat { D16 }
	[Flags]
	public enum ClearFlags { Target = 1, ZBuffer = 2 }
	public enum PrimitiveType { TriangleList, TriangleStrip }
	public enum Blend { One, SourceAlpha, InvSourceAlpha }
	[Flags]
	public enum VertexFormats { None = 0, Position = 2, Transformed = 4, Normal = 16, Diffuse = 64, Texture1 = 256 }
	public enum MeshFlags { Managed }
	public enum Format { Unknown, A8R8G8B8, X8R8G8B8, Dxt1, Dxt3, Dxt5 }
	public enum FX { None }
	public enum ShaderFlags { None }
	[Flags]
	public enum DrawTextFormat { Left = 0, Top = 0, Center = 1, VerticalCenter = 4, NoClip = 256 }

	public class PresentParameters {
		public bool Windowed;
		public SwapEffect SwapEffect;
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
	}

	/// <summary>
	/// Rendering device: keeps states, transforms, material and textures.
	/// </summary>
	public class Device : IDisposable {
		/// <summary>
		/// Frame time of a 60 Hz vsync.
		/// </summary>
		private const int MinMsBetweenPresents = 16;

		private RenderStateManager renderState = new RenderStateManager();
		private Transforms transform = new Transforms();
		private Material material;
		private VertexFormats vertexFormat;
		private BaseTexture[] textures = new BaseTexture[8];
		private Control renderWindow;
		private System.Diagnostics.Stopwatch presentClock = null;

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags,
			params PresentParameters[] presentationParameters) {
			this.renderWindow = renderWindow;
			if (presentationParameters.Length > 0 && presentationParameters[0] != null)
				renderState.ZBufferEnable = presentationParameters[0].EnableAutoDepthStencil;
		}

		public RenderStateManager RenderState {
			get { return renderState; }
		}

		public Material Material {
			get { return material; }
			set { material = value; }
		}

		public Transforms Transform {
			get { return transform; }
		}

		public VertexFormats VertexFormat {
			get { return vertexFormat; }
			set { vertexFormat = value; }
		}

		public void SetTexture(int stage, BaseTexture texture) {
			textures[stage] = texture;
		}

		/// <summary>
		/// Clear, BeginScene, EndScene and DrawUserPrimitives do nothing here, where Direct3D
		/// clears and draws into the back buffer.
		/// </summary>
		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) {
		}

		public void BeginScene() {
		}

		public void EndScene() {
		}

		/// <summary>
		/// Waits until at least 16 ms have passed since the previous Present.
		/// </summary>
		public void Present() {
			// Real Present shows the back buffer in the window. Here nothing is shown and the call
			// only sleeps so that calls are at least 16 ms apart; the first call just starts the
			// clock.
			if (presentClock == null) {
				presentClock = System.Diagnostics.Stopwatch.StartNew();
				return;
			}
			long ms = presentClock.ElapsedMilliseconds;
			if (ms < MinMsBetweenPresents)
				Thread.Sleep((int)(MinMsBetweenPresents - ms));
			presentClock.Reset();
			presentClock.Start();
		}

		public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData) {
		}

		public void Dispose() {
			textures = new BaseTexture[8];
			renderWindow = null;
		}
	}

	public class RenderStateManager {
		private bool zBufferEnable, alphaBlendEnable;
		private Blend sourceBlend, destinationBlend;

		public bool ZBufferEnable {
			get { return zBufferEnable; }
			set { zBufferEnable = value; }
		}

		public bool AlphaBlendEnable {
			get { return alphaBlendEnable; }
			set { alphaBlendEnable = value; }
		}

		public Blend SourceBlend {
			get { return sourceBlend; }
			set { sourceBlend = value; }
		}

		public Blend DestinationBlend {
			get { return destinationBlend; }
			set { destinationBlend = value; }
		}
	}

	public class Transforms {
		private Matrix world = Matrix.Identity, view = Matrix.Identity, projection = Matrix.Identity;

		public Matrix World {
			get { return world; }
			set { world = value; }
		}

		public Matrix View {
			get { return view; }
			set { view = value; }
		}

		public Matrix Projection {
			get { return projection; }
			set { projection = value; }
		}
	}

	public struct Material {
		private Color ambient, diffuse, specular;

		public Color Ambient {
			get { return ambient; }
			set { ambient = value; }
		}

		public Color Diffuse {
			get { return diffuse; }
			set { diffuse = value; }
		}

		public Color Specular {
			get { return specular; }
			set { specular = value; }
		}
	}

	public class BaseTexture {
	}

	public struct SurfaceDescription {
		public int Width, Height;
		public Format Format;
	}

	/// <summary>
	/// Texture known by its DDS header only.
	/// </summary>
	public class Texture : BaseTexture, IDisposable {
		private SurfaceDescription description;

		internal Texture(SurfaceDescription description) {
			this.description = description;
		}

		public SurfaceDescription GetLevelDescription(int level) {
			SurfaceDescription result = description;
			// Direct3D rejects a level past the texture's mip count. Here any level gives the size
			// halved that many times, but never below 1, so a width of 256 at level 3 gives 32.
			result.Width = Math.Max(1, description.Width >> level);
			result.Height = Math.Max(1, description.Height >> level);
			return result;
		}

		public void Dispose() {
		}
	}

	public static class TextureLoader {
		private const int DdsHeaderSize = 128;
		private const int AlphaPixelsFlag = 0x1;
		private const int FourCCFlag = 0x4;

		/// <summary>
		/// Reads size and format from the 128-byte DDS header.
		/// </summary>
		public static Texture FromFile(Device device, string srcFile) {
			// D3DX loads many image formats and uploads their pixels. This stub accepts only DDS
			// files, ignores the device and keeps just the width, the height and a format chosen
			// from the header flags.
			if (File.Exists(srcFile) == false)
				throw new FileNotFoundException("Texture file not found", srcFile);
			byte[] header = new byte[DdsHeaderSize];
			int read = 0;
			using (FileStream stream = File.OpenRead(srcFile)) {
				int n;
				while (read < DdsHeaderSize && (n = stream.Read(header, read, DdsHeaderSize - read)) > 0)
					read += n;
			}
			if (read < DdsHeaderSize || header[0] != 'D' || header[1] != 'D' || header[2] != 'S' || header[3] != ' ')
				throw new InvalidDataException("Not a DDS file: " + srcFile);

			SurfaceDescription desc = new SurfaceDescription();
			desc.Height = BitConverter.ToInt32(header, 12);
			desc.Width = BitConverter.ToInt32(header, 16);
			int flags = BitConverter.ToInt32(header, 80);
			string fourCC = System.Text.Encoding.ASCII.GetString(header, 84, 4);
			if ((flags & FourCCFlag) != 0 && fourCC == "DXT1")
				desc.Format = Format.Dxt1;
			else if ((flags & FourCCFlag) != 0 && fourCC == "DXT3")
				desc.Format = Format.Dxt3;
			else if ((flags & FourCCFlag) != 0 && fourCC == "DXT5")
				desc.Format = Format.Dxt5;
			else if ((flags & AlphaPixelsFlag) != 0)
				desc.Format = Format.A8R8G8B8;
			else
				desc.Format = Format.X8R8G8B8;
			return new Texture(desc);
		}
	}

	public static class CustomVertex {
		public struct TransformedColoredTextured {
			public float X, Y, Z, Rhw;
			public int Color;
			public float Tu, Tv;
			public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1;

			public TransformedColoredTextured(float x, float y, float z, float rhw, int color, float tu, float tv) {
				X = x; Y = y; Z = z; Rhw = rhw;
				Color = color;
				Tu = tu; Tv = tv;
			}
		}

		public struct PositionColoredTextured {
			public float X, Y, Z;
			public int Color;
			public float Tu, Tv;
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse | VertexFormats.Texture1;

			public PositionColoredTextured(float x, float y, float z, int color, float tu, float tv) {
				X = x; Y = y; Z = z;
				Color = color;
				Tu = tu; Tv = tv;
			}
		}
	}

	/// <summary>
	/// Sprite batch; callers pass null.
	/// </summary>
	public class Sprite {
	}

	/// <summary>
	/// D3DX font: traces each text drawn.
	/// </summary>
	public class Font : IDisposable {
		private int lineHeight;

		public Font(Device device, System.Drawing.Font font) {
			// Pixel height of one line at 96 dpi, no screen needed
			lineHeight = (int)Math.Ceiling(font.GetHeight(96f));
		}

		/// <summary>
		/// Returns the height of the text in pixels (lines times line height).
		/// </summary>
		public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color) {
			// Nothing is drawn, and the rect width is ignored, so a long line is never wrapped and
			// counts once: "a\nb" with a 15-pixel line height gives 30.
			if (text == null)
				text = "";
			Trace.Write("text: " + text);
			if (text.Length == 0)
				return 0;
			return text.Split('\n').Length * lineHeight;
		}

		public void Dispose() {
		}
	}

	public class Include {
	}

	public class EffectPool {
	}

	public struct ColorValue {
		public float Red, Green, Blue, Alpha;

		public static ColorValue FromColor(Color color) {
			ColorValue result;
			result.Red = color.R / 255f;
			result.Green = color.G / 255f;
			result.Blue = color.B / 255f;
			result.Alpha = color.A / 255f;
			return result;
		}
	}

	/// <summary>
	/// Effect file: read and kept, parameter values stored, nothing compiled.
	/// </summary>
	public class Effect : IDisposable {
		private string source;
		private string technique;
		private Dictionary<string, object> values = new Dictionary<string, object>();

		private Effect(string source) {
			this.source = source;
		}

		public static Effect FromFile(Device device, string sourceDataFile, Include includeFile, ShaderFlags flags, EffectPool pool) {
			// D3DX compiles the effect and throws on errors. Here the text is only read, so a
			// broken effect file still loads.
			if (File.Exists(sourceDataFile) == false)
				throw new FileNotFoundException("Effect file not found", sourceDataFile);
			return new Effect(File.ReadAllText(sourceDataFile));
		}

		public string Technique {
			get { return technique; }
			set { technique = value; }
		}

		public void SetValue(string parameter, Matrix value) {
			values[parameter] = value;
		}

		public void SetValue(string parameter, ColorValue value) {
			values[parameter] = value;
		}

		public void SetValue(string parameter, BaseTexture value) {
			values[parameter] = value;
		}

		/// <summary>
		/// Returns the number of passes: always 1.
		/// </summary>
		public int Begin(FX flags) {
			return 1;
		}

		/// <summary>
		/// Passes do nothing here, and values given to SetValue are only stored.
		/// </summary>
		public void BeginPass(int pass) {
		}

		public void EndPass() {
		}

		public void End() {
		}

		public void CommitChanges() {
		}

		public void Dispose() {
			values.Clear();
		}
	}
}
