using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RocketRacer.Helpers;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Base class for models: object matrix, bounding sphere and an optional plain mesh.
	/// </summary>
	public class Model
	{
		/// <summary>
		/// Materials shared by all models, found again by their diffuse texture.
		/// </summary>
		protected static List<Material> alreadyLoadedMaterials = new List<Material>();

		protected string modelFilename = "";
		protected string error = "";
		protected float objectRadius = 1.0f;
		protected Vector3 objectCenter = new Vector3(0, 0, 0);
		protected Matrix objectMatrix = Matrix.Identity;
		protected Mesh d3dMesh = null;

		public Mesh D3DMesh
		{
			get { return d3dMesh; }
		}

		public virtual bool Valid
		{
			get { return d3dMesh != null; }
		}

		public virtual Material FirstMaterial
		{
			get { return null; }
		}

		/// <summary>
		/// Move the bounding sphere centre to the origin, the size is kept.
		/// </summary>
		protected void CalcObjectMatrix()
		{
			objectMatrix = Matrix.Translation(-objectCenter.X, -objectCenter.Y, -objectCenter.Z);
		}

		public virtual void Dispose()
		{
			if (d3dMesh != null)
				d3dMesh.Dispose();
			d3dMesh = null;
		}

		public virtual void Render(Matrix renderMatrix)
		{
			if (d3dMesh == null)
				return;
			GraphicForm.WorldMatrix = objectMatrix * renderMatrix;
			d3dMesh.DrawSubset(0);
		}

		/// <summary>
		/// Ray test against the mesh, the ray is moved into mesh space.
		/// </summary>
		public virtual bool CheckForCollision(Matrix matrix, Vector3 rayOrigin,
			Vector3 rayDir, out float hitDistance)
		{
			hitDistance = float.MaxValue;
			if (d3dMesh == null)
				return false;
			Matrix invMat = Matrix.Invert(objectMatrix * matrix);
			IntersectInformation hitInformation;
			if (d3dMesh.Intersect(Vector3.TransformCoordinate(rayOrigin, invMat),
				Vector3.TransformNormal(rayDir, invMat), out hitInformation))
			{
				hitDistance = hitInformation.Dist;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Add normals when the mesh has none. Tangents (useTangents) would only be
		/// needed for the parallax shader's tangent space; the vertex formats used
		/// here have no tangent channel, so only normals are generated.
		/// </summary>
		public static void GenerateNormalsAndTangentsIfNotPresent(ref Mesh mesh, bool useTangents)
		{
			if ((mesh.VertexFormat & VertexFormats.Normal) != 0)
				return;
			Mesh newMesh = mesh.Clone(MeshFlags.Managed,
				mesh.VertexFormat | VertexFormats.Normal, GraphicForm.DirectXDevice);
			newMesh.ComputeNormals();
			mesh.Dispose();
			mesh = newMesh;
		}

		/// <summary>
		/// Rocket models are the ones with "Rocket" in their name.
		/// </summary>
		public static bool IsRocketMode(string modelName)
		{
			return StringHelper.Contains(modelName, "Rocket");
		}
	}
}
