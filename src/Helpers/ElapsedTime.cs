using System;

namespace RocketRacer.Helpers
{
	/// <summary>
	/// Frame time, updated once per frame.
	/// </summary>
	public static class ElapsedTime
	{
		static int msLastFrame = 0;
		static int msTotal = 0;
		static int lastTickCount = 0;
		static bool started = false;

		/// <summary>
		/// Milliseconds the last frame took.
		/// </summary>
		public static int MsLastFrame
		{
			get { return msLastFrame; }
		}

		/// <summary>
		/// Milliseconds since the first frame.
		/// </summary>
		public static int MsTotal
		{
			get { return msTotal; }
		}

		/// <summary>
		/// Multiply per-second values with this to get the amount for this frame.
		/// </summary>
		public static float MoveFactorPerSecond
		{
			get { return msLastFrame / 1000f; }
		}

		/// <summary>
		/// True when MsTotal passed a multiple of ms during the last frame.
		/// </summary>
		public static bool EveryMs(int ms)
		{
			return msTotal / ms != (msTotal - msLastFrame) / ms;
		}

		/// <summary>
		/// Measures the time since the last call, the first call gives 0.
		/// </summary>
		public static void Update()
		{
			int now = Environment.TickCount;
			int ms = started ? now - lastTickCount : 0;
			lastTickCount = now;
			started = true;
			Update(ms);
		}

		public static void Update(int msThisFrame)
		{
			msLastFrame = msThisFrame;
			msTotal += msThisFrame;
		}
	}
}
