using System;
using RocketRacer.Helpers;
using RocketRacer.www.dalvolix.com;

namespace RocketRacer.GameScreens
{
	/// <summary>
	/// Sends the score of a finished game to the highscore web service; a failure is only logged.
	/// </summary>
	internal static class Highscores
	{
		public static void SubmitHighscore(int score, string levelName)
		{
			try
			{
				RocketRacerService service = new RocketRacerService();
				service.UploadHighscoreCompleted += new UploadHighscoreCompletedEventHandler(UploadHighscoreCompleted);
				service.UploadHighscoreAsync(score, levelName);
			}
			catch (Exception ex)
			{
				Log.Write("Highscore upload failed: " + ex.Message);
			}
		}

		static void UploadHighscoreCompleted(object sender, UploadHighscoreCompletedEventArgs e)
		{
			if (e.Error != null)
				Log.Write("Highscore upload failed: " + e.Error.Message);
		}
	}
}
