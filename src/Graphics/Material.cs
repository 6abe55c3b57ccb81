using System;
using Microsoft.DirectX.Direct3D;
using RocketRacer.Helpers;
using D3D = Microsoft.DirectX.Direct3D;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Model material: Direct3D material colours and the diffuse texture.
	/// </summary>
	public class Material
	{
		D3D.Material d3dMaterial;
		/// <summary>
		/// Null when the material has no texture.
		/// </summary>
		public Texture diffuseTexture = null;

		public Material(ExtendedMaterial extendedMaterial)
		{
			d3dMaterial = extendedMaterial.Material3D;
			LoadDiffuseTexture(extendedMaterial.TextureFilename);
		}

		/// <summary>
		/// Like Material(ExtendedMaterial), but a "diffuseTexture" default of the
		/// effect instance replaces the texture name.
		/// </summary>
		public Material(EffectInstance effectInstance, ExtendedMaterial extendedMaterial)
		{
			d3dMaterial = extendedMaterial.Material3D;
			string textureFilename = extendedMaterial.TextureFilename;
			foreach (EffectDefault def in effectInstance.GetDefaults())
				if (StringHelper.Compare(def.ParameterName, "diffuseTexture") &&
					def.Data is string)
					textureFilename = (string)def.Data;
			LoadDiffuseTexture(textureFilename);
		}

		/// <summary>
		/// Model textures are in the textures directory, only the file name is used.
		/// </summary>
		void LoadDiffuseTexture(string textureFilename)
		{
			if (!String.IsNullOrEmpty(textureFilename))
				diffuseTexture = new Texture(StringHelper.ExtractFilename(textureFilename, false));
		}

		public D3D.Material D3DMaterial
		{
			get { return d3dMaterial; }
		}

		/// <summary>
		/// Set material and texture for fixed function rendering.
		/// </summary>
		public void SelectWithoutShader()
		{
			GraphicForm.DirectXDevice.Material = d3dMaterial;
			if (diffuseTexture != null)
				Texture.Select(diffuseTexture.D3DTexture);
		}
	}
}
