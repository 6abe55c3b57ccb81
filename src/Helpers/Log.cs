using System;
using System.IO;

namespace RocketRacer.Helpers
{
	/// <summary>
	/// Appends messages to RocketRacer.log beside the executable.
	/// </summary>
	public static class Log
	{
		static readonly string LogFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RocketRacer.log");
		static object lockObject = new object();

		public static void Write(string message)
		{
			lock (lockObject)
			{
				try
				{
					File.AppendAllText(LogFilename, DateTime.Now.ToString("HH:mm:ss") + " " + message + Environment.NewLine);
				}
				catch (Exception)
				{
					// Logging must never stop the game.
				}
			}
		}
	}
}
