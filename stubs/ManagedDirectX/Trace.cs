// Stand-in for Managed DirectX 1.1: no DirectX counterpart; appends what the stand-in shows or plays to the file named by ROCKETRACER_TRACE.
using System;
using System.IO;

namespace Microsoft.DirectX {
	internal static class Trace {
		/// <summary>
		/// Append one line when ROCKETRACER_TRACE names a file (line breaks in it become spaces).
		/// </summary>
		internal static void Write(string line) {
			string file = Environment.GetEnvironmentVariable("ROCKETRACER_TRACE");
			if (String.IsNullOrEmpty(file))
				return;
			File.AppendAllText(file, line.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ') + "\n");
		}
	}
}
