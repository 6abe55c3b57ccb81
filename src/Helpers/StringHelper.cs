using System;

namespace RocketRacer.Helpers
{
	public static class StringHelper
	{
		/// <summary>
		/// Extension without the dot, "" when there is none.
		/// </summary>
		public static string GetExtension(string filename)
		{
			string name = ExtractFilename(filename, false);
			int dot = name.LastIndexOf('.');
			if (dot < 0)
				return "";
			return name.Substring(dot + 1);
		}

		/// <summary>
		/// File name without its path ("/" or "\"), optionally without its extension.
		/// </summary>
		public static string ExtractFilename(string pathFile, bool cutExtension)
		{
			if (pathFile == null)
				return "";
			string name = pathFile.Substring(pathFile.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			if (cutExtension && name.LastIndexOf('.') >= 0)
				name = name.Substring(0, name.LastIndexOf('.'));
			return name;
		}

		/// <summary>
		/// Case-insensitive.
		/// </summary>
		public static bool Contains(string text, string searchText)
		{
			if (text == null || searchText == null)
				return false;
			return text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// Case-insensitive.
		/// </summary>
		public static bool Compare(string s1, string s2)
		{
			return String.Compare(s1, s2, StringComparison.OrdinalIgnoreCase) == 0;
		}
	}
}
