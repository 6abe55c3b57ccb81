using System;

namespace RocketRacer
{
	/// <summary>
	/// Entry point: opens the game window and runs the frame loop until it is closed.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			RocketRacerForm form = new RocketRacerForm();
			form.Run();
		}
	}
}
