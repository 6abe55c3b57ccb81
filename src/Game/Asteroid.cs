using Microsoft.DirectX;

namespace RocketRacer.Game
{
	/// <summary>
	/// One asteroid: position, drift in units per second and radius in units.
	/// </summary>
	public class Asteroid
	{
		public Vector3 position;
		public Vector3 movement = new Vector3(0, 0, 0);
		public float size;

		public Asteroid(Vector3 setPosition, float setSize)
		{
			position = setPosition;
			size = setSize;
		}
	}
}
