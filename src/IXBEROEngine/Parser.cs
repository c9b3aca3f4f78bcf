using System.Collections.Generic;

namespace IXBEROEngine
{
	public static class Parser
	{
		#region Public API

		/// <summary>
		/// "key=value" lines; blank lines and lines starting with # or ! are skipped. The
		/// dictionary is filled in file order and callers enumerate it in that order.
		/// </summary>
		public static Dictionary<string, string> ParsePropertyFileFormat(string text)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.Trim();
				int separator = line.IndexOf('=');
				if (line.Length == 0 || line[0] == '#' || line[0] == '!' || separator <= 0)
				{
					continue;
				}
				result[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
			}
			return result;
		}

		#endregion
	}
}
