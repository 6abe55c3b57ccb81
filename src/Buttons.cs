namespace RocketRacer
{
	/// <summary>
	/// Specifies all main menu buttons
	/// </summary>
	public enum MenuButton { Missions, Highscore, Options, Help, Credits, Exit, Back, FreeGame };
	/// <summary>
	/// Specifies all buttons on the high score screen.
	/// </summary>
	public enum SwitchButton { HighScoresLokalOnline };
	/// <summary>
	/// Specifies all other buttons
	/// </summary>
	public enum SimpleButton { RocketRacer, DefaultSettings, FreeGame };
}
