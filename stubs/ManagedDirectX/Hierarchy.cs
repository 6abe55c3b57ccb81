// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D D3DX mesh hierarchy): loads text .x files into frames, mesh containers and animation timing, no geometry.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace Microsoft.DirectX.Direct3D {
	public abstract class LoadUserData {
	}

	public struct IntersectInformation {
		private float dist;

		internal IntersectInformation(float dist) {
			this.dist = dist;
		}

		public float Dist {
			get { return dist; }
		}
	}

	public class SkinInformation {
	}

	public struct MeshData {
		private Mesh mesh;

		public Mesh Mesh {
			get { return mesh; }
			set { mesh = value; }
		}
	}

	public struct ExtendedMaterial {
		private Material material3D;
		private string textureFilename;

		public Material Material3D {
			get { return material3D; }
			set { material3D = value; }
		}

		public string TextureFilename {
			get { return textureFilename; }
			set { textureFilename = value; }
		}
	}

	public struct EffectDefault {
		private string parameterName;
		private object data;

		internal EffectDefault(string parameterName, object data) {
			this.parameterName = parameterName;
			this.data = data;
		}

		public string ParameterName {
			get { return parameterName; }
		}

		public object Data {
			get { return data; }
		}
	}

	public struct EffectInstance {
		private string effectFilename;

		public string EffectFilename {
			get { return effectFilename; }
			set { effectFilename = value; }
		}

		/// <summary>
		/// The loader reads no effect instances, so there are no defaults.
		/// </summary>
		public EffectDefault[] GetDefaults() {
			return new EffectDefault[0];
		}
	}

	/// <summary>
	/// Mesh without geometry: keeps its vertex format only.
	/// </summary>
	public class Mesh : IDisposable {
		private VertexFormats vertexFormat;

		internal Mesh(VertexFormats vertexFormat) {
			this.vertexFormat = vertexFormat;
		}

		public VertexFormats VertexFormat {
			get { return vertexFormat; }
		}

		/// <summary>
		/// Draws nothing in this stub; in Managed DirectX this renders the faces of the given
		/// attribute subset.
		/// </summary>
		public void DrawSubset(int attributeId) {
		}

		/// <summary>
		/// No geometry, so never hit.
		/// </summary>
		public bool Intersect(Vector3 rayPos, Vector3 rayDir, out IntersectInformation closestHit) {
			closestHit = new IntersectInformation(0);
			return false;
		}

		/// <summary>
		/// Ignores the options and the device and copies no geometry; the Managed DirectX clone
		/// copies the vertex and index data into the new vertex format.
		/// </summary>
		public Mesh Clone(MeshFlags options, VertexFormats vertexFormat, Device device) {
			return new Mesh(vertexFormat);
		}

		/// <summary>
		/// An empty body here; Managed DirectX recomputes the vertex normals from the mesh faces.
		/// </summary>
		public void ComputeNormals() {
		}

		public void Dispose() {
		}

		/// <summary>
		/// Loads a text .x file: frames and mesh containers through the allocator,
		/// an AnimationController when the file has an AnimationSet.
		/// </summary>
		public static AnimationRootFrame LoadHierarchyFromFile(string filename, MeshFlags options, Device device,
			AllocateHierarchy allocHierarchy, LoadUserData userDataLoader) {
			// Only text .x files are read here, and the device and userDataLoader are ignored.
			// D3DX also loads binary and compressed .x files and fills the meshes with their
			// vertices and indices.
			if (File.Exists(filename) == false)
				throw new FileNotFoundException("Model file not found", filename);
			string text = File.ReadAllText(filename);
			if (text.StartsWith("xof ") == false || text.Length < 16 || text.Substring(8, 3) != "txt")
				throw new InvalidDataException("Not a text .x file: " + filename);
			XFileObject root = XFileObject.Parse(text.Substring(16));
			return new XFileLoader(allocHierarchy).Load(root);
		}
	}

	public class MeshContainer {
		private string name;
		private MeshContainer nextContainer;
		private SkinInformation skinInformation;
		private MeshData meshData;
		private ExtendedMaterial[] materials;
		private EffectInstance[] effectInstances;
		private GraphicsStream adjacency;

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public MeshContainer NextContainer {
			get { return nextContainer; }
			set { nextContainer = value; }
		}

		public SkinInformation SkinInformation {
			get { return skinInformation; }
			set { skinInformation = value; }
		}

		public MeshData MeshData {
			get { return meshData; }
			set { meshData = value; }
		}

		public void SetMaterials(ExtendedMaterial[] materials) {
			this.materials = materials;
		}

		public void SetEffectInstances(EffectInstance[] effectInstances) {
			this.effectInstances = effectInstances;
		}

		public void SetAdjacency(GraphicsStream adjacency) {
			this.adjacency = adjacency;
		}
	}

	public class Frame {
		private string name;
		private MeshContainer meshContainer;
		private Frame frameFirstChild, frameSibling;
		private Matrix transformationMatrix = Matrix.Identity;

		public Frame() {
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public MeshContainer MeshContainer {
			get { return meshContainer; }
			set { meshContainer = value; }
		}

		public Frame FrameFirstChild {
			get { return frameFirstChild; }
			set { frameFirstChild = value; }
		}

		public Frame FrameSibling {
			get { return frameSibling; }
			set { frameSibling = value; }
		}

		public Matrix TransformationMatrix {
			get { return transformationMatrix; }
			set { transformationMatrix = value; }
		}

		/// <summary>
		/// No geometry: radius 0 around the origin.
		/// </summary>
		public static float CalculateBoundingSphere(Frame frame, out Vector3 objectCenter) {
			// Managed DirectX computes a sphere that encloses the meshes of the whole hierarchy.
			objectCenter = Vector3.Empty;
			return 0;
		}

		/// <summary>
		/// Disposes the meshes of this frame, its siblings and children.
		/// </summary>
		public static void Destroy(Frame frame, AllocateHierarchy allocator) {
			for (; frame != null; frame = frame.FrameSibling) {
				for (MeshContainer container = frame.MeshContainer; container != null; container = container.NextContainer)
					if (container.MeshData.Mesh != null)
						container.MeshData.Mesh.Dispose();
				Destroy(frame.FrameFirstChild, allocator);
			}
		}
	}

	public abstract class AllocateHierarchy {
		protected AllocateHierarchy() {
		}

		public abstract Frame CreateFrame(string name);

		public abstract MeshContainer CreateMeshContainer(string name, MeshData meshData, ExtendedMaterial[] materials,
			EffectInstance[] effectInstances, GraphicsStream adjacency, SkinInformation skinInfo);
	}

	public class AnimationRootFrame {
		internal Frame frameHierarchy;
		internal AnimationController animationController;

		public Frame FrameHierarchy {
			get { return frameHierarchy; }
		}

		public AnimationController AnimationController {
			get { return animationController; }
		}
	}

	public class AnimationSet {
		private double period;

		internal AnimationSet(double period) {
			this.period = period;
		}

		/// <summary>
		/// Length of the animation in seconds.
		/// </summary>
		public double Period {
			get { return period; }
		}
	}

	/// <summary>
	/// Keeps the animation time in seconds; the sets are shared with clones.
	/// </summary>
	public class AnimationController : IDisposable {
		private AnimationSet[] animationSets;
		private double time = 0;

		internal AnimationController(AnimationSet[] animationSets) {
			this.animationSets = animationSets;
		}

		public double Time {
			get { return time; }
		}

		/// <summary>
		/// The four limits are ignored here; Managed DirectX uses them to size the cloned
		/// controller.
		/// </summary>
		public AnimationController Clone(int maxNumAnimationOutputs, int maxNumAnimationSets, int maxNumTracks, int maxNumEvents) {
			AnimationController clone = new AnimationController(animationSets);
			clone.time = time;
			return clone;
		}

		public void ResetTime() {
			time = 0;
		}

		/// <summary>
		/// This stub only moves its clock. In Managed DirectX, advancing time also writes the
		/// animated transforms into the TransformationMatrix of each frame, so in this stub the
		/// frame matrices stay as loaded.
		/// </summary>
		public void AdvanceTime(double timeDelta) {
			time += timeDelta;
		}

		public AnimationSet GetAnimationSet(int index) {
			return animationSets[index];
		}

		public void Dispose() {
		}
	}

	/// <summary>
	/// One data object of a text .x file: type, optional name, its data tokens
	/// and child objects (a reference {Name} is a child with IsReference set).
	/// </summary>
	internal class XFileObject {
		internal string Type = "", Name = "";
		internal bool IsReference;
		internal List<string> Data = new List<string>();
		internal List<XFileObject> Children = new List<XFileObject>();

		/// <summary>
		/// Parses the text after the 16-byte header into a root object holding the top-level objects.
		/// </summary>
		internal static XFileObject Parse(string text) {
			List<string> tokens = Tokenize(text);
			XFileObject root = new XFileObject();
			int pos = 0;
			root.ParseBody(tokens, ref pos);
			return root;
		}

		/// <summary>
		/// Splits into { } ; , tokens, quoted strings (kept with their leading quote) and words;
		/// skips whitespace and // or # comments.
		/// </summary>
		private static List<string> Tokenize(string text) {
			List<string> tokens = new List<string>();
			int i = 0;
			while (i < text.Length) {
				char c = text[i];
				if (Char.IsWhiteSpace(c)) {
					i++;
				} else if (c == '#' || (c == '/' && i + 1 < text.Length && text[i + 1] == '/')) {
					while (i < text.Length && text[i] != '\n')
						i++;
				} else if (c == '{' || c == '}' || c == ';' || c == ',') {
					tokens.Add(c.ToString());
					i++;
				} else if (c == '"') {
					int end = text.IndexOf('"', i + 1);
					if (end < 0)
						end = text.Length;
					tokens.Add(text.Substring(i, end - i));
					i = end + 1;
				} else {
					int start = i;
					while (i < text.Length && Char.IsWhiteSpace(text[i]) == false &&
						"{};,\"".IndexOf(text[i]) < 0)
						i++;
					tokens.Add(text.Substring(start, i - start));
				}
			}
			return tokens;
		}

		private static bool IsIdentifier(string token) {
			return token.Length > 0 && (Char.IsLetter(token[0]) || token[0] == '_');
		}

		private static bool IsWord(string token) {
			return token.Length > 0 && "{};,\"".IndexOf(token[0]) < 0;
		}

		private static string TokenAt(List<string> tokens, int pos) {
			return pos < tokens.Count ? tokens[pos] : "";
		}

		/// <summary>
		/// Reads data and child objects until the closing brace (or the end of the tokens).
		/// </summary>
		private void ParseBody(List<string> tokens, ref int pos) {
			while (pos < tokens.Count) {
				string token = tokens[pos];
				if (token == "}") {
					pos++;
					return;
				}
				if (token == "{") {
					// {Name} or {Name <guid>} is a reference, otherwise an object without type
					XFileObject child = new XFileObject();
					if (IsWord(TokenAt(tokens, pos + 1)) && TokenAt(tokens, pos + 2) == "}") {
						child.IsReference = true;
						child.Name = tokens[pos + 1];
						pos += 3;
					} else if (IsWord(TokenAt(tokens, pos + 1)) && IsWord(TokenAt(tokens, pos + 2)) &&
						TokenAt(tokens, pos + 3) == "}") {
						child.IsReference = true;
						child.Name = tokens[pos + 1];
						pos += 4;
					} else {
						pos++;
						child.ParseBody(tokens, ref pos);
					}
					Children.Add(child);
				} else if (IsIdentifier(token) && TokenAt(tokens, pos + 1) == "{") {
					XFileObject child = new XFileObject();
					child.Type = token;
					pos += 2;
					child.ParseBody(tokens, ref pos);
					Children.Add(child);
				} else if (IsIdentifier(token) && IsWord(TokenAt(tokens, pos + 1)) && TokenAt(tokens, pos + 2) == "{") {
					XFileObject child = new XFileObject();
					child.Type = token;
					child.Name = tokens[pos + 1];
					pos += 3;
					child.ParseBody(tokens, ref pos);
					Children.Add(child);
				} else {
					if (token != ";" && token != ",")
						Data.Add(token[0] == '"' ? token.Substring(1) : token);
					pos++;
				}
			}
		}

		internal float GetFloat(int index) {
			float value;
			if (index < Data.Count && float.TryParse(Data[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				return value;
			return 0;
		}

		internal XFileObject FindChild(string type) {
			foreach (XFileObject child in Children)
				if (child.Type == type)
					return child;
			return null;
		}
	}

	/// <summary>
	/// Builds frames, mesh containers and the animation controller from parsed .x objects.
	/// </summary>
	internal class XFileLoader {
		private const float DefaultTicksPerSecond = 4800;

		private AllocateHierarchy allocator;
		private Dictionary<string, XFileObject> namedObjects = new Dictionary<string, XFileObject>();

		internal XFileLoader(AllocateHierarchy allocator) {
			this.allocator = allocator;
		}

		internal AnimationRootFrame Load(XFileObject root) {
			CollectNames(root);
			AnimationRootFrame result = new AnimationRootFrame();
			Frame lastFrame = null;
			float ticksPerSecond = DefaultTicksPerSecond;
			List<XFileObject> setObjects = new List<XFileObject>();
			foreach (XFileObject obj in root.Children) {
				Frame frame = null;
				if (obj.Type == "Frame") {
					frame = CreateFrame(obj);
				} else if (obj.Type == "Mesh") {
					// A mesh outside any frame gets a frame of its own
					frame = allocator.CreateFrame("");
					frame.MeshContainer = CreateMeshContainer(obj);
				} else if (obj.Type == "AnimTicksPerSecond") {
					if (obj.GetFloat(0) > 0)
						ticksPerSecond = obj.GetFloat(0);
				} else if (obj.Type == "AnimationSet") {
					setObjects.Add(obj);
				}
				if (frame != null) {
					if (lastFrame == null)
						result.frameHierarchy = frame;
					else
						lastFrame.FrameSibling = frame;
					lastFrame = frame;
				}
			}
			if (setObjects.Count > 0) {
				AnimationSet[] sets = new AnimationSet[setObjects.Count];
				for (int i = 0; i < sets.Length; i++)
					sets[i] = new AnimationSet(LastKeyTime(setObjects[i]) / ticksPerSecond);
				result.animationController = new AnimationController(sets);
			}
			return result;
		}

		/// <summary>
		/// Remembers named objects (materials, animations) for {Name} references.
		/// </summary>
		private void CollectNames(XFileObject obj) {
			foreach (XFileObject child in obj.Children) {
				if (child.IsReference || child.Type == "template")
					continue;
				if (child.Name.Length > 0)
					namedObjects[child.Name] = child;
				CollectNames(child);
			}
		}

		private XFileObject Resolve(XFileObject obj) {
			XFileObject target;
			if (obj.IsReference && namedObjects.TryGetValue(obj.Name, out target))
				return target;
			return obj;
		}

		private Frame CreateFrame(XFileObject obj) {
			Frame frame = allocator.CreateFrame(obj.Name);
			Frame lastChild = null;
			MeshContainer lastContainer = null;
			foreach (XFileObject child in obj.Children) {
				if (child.Type == "FrameTransformMatrix") {
					frame.TransformationMatrix = ReadMatrix(child);
				} else if (child.Type == "Frame") {
					Frame childFrame = CreateFrame(child);
					if (lastChild == null)
						frame.FrameFirstChild = childFrame;
					else
						lastChild.FrameSibling = childFrame;
					lastChild = childFrame;
				} else if (child.Type == "Mesh") {
					MeshContainer container = CreateMeshContainer(child);
					if (container == null)
						continue;
					if (lastContainer == null)
						frame.MeshContainer = container;
					else
						lastContainer.NextContainer = container;
					lastContainer = container;
				}
			}
			return frame;
		}

		private static Matrix ReadMatrix(XFileObject obj) {
			Matrix m;
			m.M11 = obj.GetFloat(0); m.M12 = obj.GetFloat(1); m.M13 = obj.GetFloat(2); m.M14 = obj.GetFloat(3);
			m.M21 = obj.GetFloat(4); m.M22 = obj.GetFloat(5); m.M23 = obj.GetFloat(6); m.M24 = obj.GetFloat(7);
			m.M31 = obj.GetFloat(8); m.M32 = obj.GetFloat(9); m.M33 = obj.GetFloat(10); m.M34 = obj.GetFloat(11);
			m.M41 = obj.GetFloat(12); m.M42 = obj.GetFloat(13); m.M43 = obj.GetFloat(14); m.M44 = obj.GetFloat(15);
			return m;
		}

		private MeshContainer CreateMeshContainer(XFileObject obj) {
			List<ExtendedMaterial> materials = new List<ExtendedMaterial>();
			XFileObject materialList = obj.FindChild("MeshMaterialList");
			if (materialList != null)
				foreach (XFileObject child in materialList.Children) {
					XFileObject material = Resolve(child);
					if (material.Type == "Material")
						materials.Add(ReadMaterial(material));
				}
			MeshData meshData = new MeshData();
			// The vertex format is fixed here whatever the file holds; D3DX takes it from the mesh
			// data, such as whether normals and texture coordinates are present.
			meshData.Mesh = new Mesh(VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1);
			// Adjacency and skin information are always null here; D3DX passes the adjacency of
			// the loaded mesh and, for a skinned mesh, its skin information.
			return allocator.CreateMeshContainer(obj.Name, meshData, materials.ToArray(),
				new EffectInstance[0], null, null);
		}

		/// <summary>
		/// Material data: r;g;b;a;; power; sr;sg;sb;; er;eg;eb;; and an optional TextureFilename.
		/// </summary>
		private static ExtendedMaterial ReadMaterial(XFileObject obj) {
			Material material = new Material();
			// Only diffuse and specular colors are set in this stub. The power at index 4 and the
			// emissive color are read into nothing, while D3DX fills both.
			material.Diffuse = Color.FromArgb(ToByte(obj.GetFloat(3)), ToByte(obj.GetFloat(0)),
				ToByte(obj.GetFloat(1)), ToByte(obj.GetFloat(2)));
			material.Specular = Color.FromArgb(255, ToByte(obj.GetFloat(5)),
				ToByte(obj.GetFloat(6)), ToByte(obj.GetFloat(7)));
			ExtendedMaterial result = new ExtendedMaterial();
			result.Material3D = material;
			XFileObject texture = obj.FindChild("TextureFilename");
			if (texture != null && texture.Data.Count > 0)
				result.TextureFilename = texture.Data[0];
			return result;
		}

		private static int ToByte(float value) {
			return (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
		}

		/// <summary>
		/// Largest key time of all AnimationKeys in the set (keyType; nKeys; time; nValues; values...).
		/// </summary>
		private float LastKeyTime(XFileObject animationSet) {
			float last = 0;
			foreach (XFileObject child in animationSet.Children) {
				XFileObject animation = Resolve(child);
				if (animation.Type != "Animation")
					continue;
				foreach (XFileObject key in animation.Children) {
					if (key.Type != "AnimationKey")
						continue;
					int numKeys = (int)key.GetFloat(1);
					int index = 2;
					for (int k = 0; k < numKeys && index < key.Data.Count; k++) {
						last = Math.Max(last, key.GetFloat(index));
						index += 2 + Math.Max(0, (int)key.GetFloat(index + 1));
					}
				}
			}
			return last;
		}
	}
}
