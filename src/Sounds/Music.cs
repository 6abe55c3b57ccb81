using System;
using System.IO;
using Microsoft.DirectX.AudioVideoPlayback;
using RocketRacer.Helpers;

namespace RocketRacer.Sounds
{
	/// <summary>
	/// Game music and the star item music from the Music folder. A file that can't be
	/// loaded is skipped.
	/// </summary>
	public class Music
	{
		Audio gameMusic;
		Audio starItemMusic;

		public Music()
		{
			gameMusic = LoadMusic("GameMusic.wma");
			starItemMusic = LoadMusic("StarItemMusic.wma");
		}

		static Audio LoadMusic(string filename)
		{
			try
			{
				return new Audio(Path.Combine(Directories.MusicDirectory, filename));
			}
			catch (Exception ex)
			{
				Log.Write("Failed to load music " + filename + ": " + ex.Message);
				return null;
			}
		}

		public bool IsPlayingGameMusic
		{
			get { return gameMusic != null && gameMusic.Playing; }
		}

		public void StartGameMusic()
		{
			if (starItemMusic != null)
				starItemMusic.Stop();
			if (gameMusic != null)
				gameMusic.Play();
		}

		/// <summary>
		/// Switches from the game music to the star item music, does nothing while it
		/// already plays.
		/// </summary>
		public void PlayStarItemMusic()
		{
			if (starItemMusic == null || starItemMusic.Playing)
				return;
			if (gameMusic != null)
				gameMusic.Stop();
			starItemMusic.Play();
		}
	}
}
