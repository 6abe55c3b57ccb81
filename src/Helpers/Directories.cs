/*
 * Builds each content path on request from the application domain's base directory, so the paths
 * follow wherever the executable runs and nothing is cached. Each full-path property except
 * TextureEffectsSubDirectory combines a folder name with ContentDirectory.
 */
using System;
using System.IO;

namespace RocketRacer.Helpers
{
	/// <summary>
	/// Content folders, all below the Content folder beside the executable.
	/// </summary>
	public static class Directories
	{
		public static string ContentDirectory
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content"); }
		}

		public static string ModelsDirectory
		{
			get { return Path.Combine(ContentDirectory, "Models"); }
		}

		public static string TexturesDirectory
		{
			get { return Path.Combine(ContentDirectory, "Textures"); }
		}

		/// <summary>
		/// Effect textures, relative to TexturesDirectory.
		/// </summary>
		public static string TextureEffectsSubDirectory
		{
			// Only a folder name, not a full path; callers combine it with TexturesDirectory
			// themselves, which gives Content\Textures\Effects.
			get { return "Effects"; }
		}

		public static string SoundsDirectory
		{
			get { return Path.Combine(ContentDirectory, "Sounds"); }
		}

		public static string MusicDirectory
		{
			get { return Path.Combine(ContentDirectory, "Music"); }
		}

		public static string LevelsDirectory
		{
			get { return Path.Combine(ContentDirectory, "Levels"); }
		}

		public static string ShadersDirectory
		{
			get { return Path.Combine(ContentDirectory, "Shaders"); }
		}
	}
}
