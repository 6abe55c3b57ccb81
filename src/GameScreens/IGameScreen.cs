/*
 * A screen exposes a name, a quit flag and a Run step.
 */
namespace RocketRacer.GameScreens
{
	public interface IGameScreen
	{
		string Name
		{
			get;
		}
		bool Quit
		{
			get;
		}
		void Run(RocketRacerForm form);
	}
}
