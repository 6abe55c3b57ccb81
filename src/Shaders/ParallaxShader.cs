using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RocketRacer.Graphics;
using RocketRacer.Helpers;
using Material = RocketRacer.Graphics.Material;

namespace RocketRacer.Shaders
{
	/// <summary>
	/// Parallax mapping effect for the item and gate models.
	/// </summary>
	public class ParallaxShader
	{
		Effect effect;

		/// <summary>
		/// Load the effect from the shaders directory, throws when it is missing.
		/// </summary>
		public ParallaxShader(string shaderFilename)
		{
			effect = Effect.FromFile(GraphicForm.DirectXDevice,
				Path.Combine(Directories.ShadersDirectory, shaderFilename),
				null, ShaderFlags.None, null);
			effect.Technique = "ParallaxMapping";
		}

		public Effect D3DEffect
		{
			get { return effect; }
		}

		/// <summary>
		/// Sets world and worldViewProj.
		/// </summary>
		public Matrix WorldMatrix
		{
			set
			{
				effect.SetValue("world", value);
				effect.SetValue("worldViewProj",
					value * GraphicForm.ViewMatrix * GraphicForm.ProjectionMatrix);
			}
		}

		public Color DiffuseColorValue
		{
			set { effect.SetValue("diffuseColor", ColorValue.FromColor(value)); }
		}

		public Color AmbientColorValue
		{
			set { effect.SetValue("ambientColor", ColorValue.FromColor(value)); }
		}

		/// <summary>
		/// Texture and colours of the material (none when the model did not load).
		/// </summary>
		public void UpdateMaterialParameters(Material material)
		{
			if (material == null)
				return;
			if (material.diffuseTexture != null && material.diffuseTexture.D3DTexture != null)
				effect.SetValue("diffuseTexture", material.diffuseTexture.D3DTexture);
			DiffuseColorValue = material.D3DMaterial.Diffuse;
			AmbientColorValue = material.D3DMaterial.Ambient;
		}

		public void Start()
		{
			effect.Begin(FX.None);
			effect.BeginPass(0);
		}

		public void End()
		{
			effect.EndPass();
			effect.End();
		}
	}
}
