/*
 * Draws uniform random floats and vectors from one generator shared by all callers.
 */
using System;
using Microsoft.DirectX;

namespace RocketRacer.Helpers
{
	public static class RandomHelper
	{
		static Random random = new Random();

		public static float GetRandomFloat(float min, float max)
		{
			// NextDouble lies in [0, 1), so the result runs from min up to but not including max;
			// with min 2 and max 6, a draw of 0.5 gives 4.
			return min + (float)random.NextDouble() * (max - min);
		}

		/// <summary>
		/// Each component between min and max.
		/// </summary>
		public static Vector3 GetRandomVector3(float min, float max)
		{
			return new Vector3(GetRandomFloat(min, max), GetRandomFloat(min, max), GetRandomFloat(min, max));
		}
	}
}
