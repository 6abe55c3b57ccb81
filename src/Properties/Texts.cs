namespace RocketRacer.Properties
{
	/// <summary>
	/// Texts shown in the game (HUD, distance labels, end of a mission).
	/// </summary>
	internal static class Texts
	{
		public static string Distance { get { return "Distance"; } }
		public static string Time { get { return "Time"; } }
		public static string Score { get { return "Score"; } }
		public static string Health { get { return "Health"; } }
		public static string Lives { get { return "Lives"; } }
		public static string Victory { get { return "Mission accomplished!"; } }
		public static string GameOver { get { return "Game over"; } }
		public static string PressToContinue { get { return "Click or press Space to continue"; } }
	}
}
