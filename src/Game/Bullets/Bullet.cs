namespace RocketRacer.Game.Bullets
{
	/// <summary>
	/// A bullet that hits the player (see Player.HandleBullet); nothing in the game fires one yet.
	/// </summary>
	public class Bullet
	{
	}
}
