using System;
using System.Collections.Generic;
using System.IO;
using RocketRacer.Helpers;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Texture animation: frames filename + "01.dds", "02.dds", ... until one is missing.
	/// </summary>
	public class AnimatedTexture
	{
		List<Texture> frames = new List<Texture>();

		public AnimatedTexture(string filename)
		{
			for (int num = 1; ; num++)
			{
				string frameFilename = filename + num.ToString("00") + ".dds";
				if (!File.Exists(Path.Combine(Directories.TexturesDirectory, frameFilename)))
					break;
				frames.Add(new Texture(frameFilename));
			}
			if (frames.Count == 0)
				Log.Write("No frames found for animated texture " + filename);
		}

		public int AnimationLength
		{
			get { return frames.Count; }
		}

		/// <summary>
		/// Frame texture (frame is clamped), null when there are no frames.
		/// </summary>
		public Texture GetTexture(int frame)
		{
			if (frames.Count == 0)
				return null;
			if (frame < 0)
				frame = 0;
			if (frame >= frames.Count)
				frame = frames.Count - 1;
			return frames[frame];
		}
	}
}
