// Stand-in for the Unity engine: PlayerPrefs, kept in playerprefs.txt in the data folder
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public static class PlayerPrefs
{
	static Dictionary<string, string> values;
	static string FilePath => Path.Combine(EngineRuntime.DataPath, "playerprefs.txt");

	// Loaded on first use: one "key=value" line each, both URL-escaped.
	static Dictionary<string, string> Values => values ??= !File.Exists(FilePath) ? new Dictionary<string, string>() :
		File.ReadAllLines(FilePath).Select(l => l.Split('=')).Where(p => p.Length == 2).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));

	internal static void Unload() => values = null;

	public static void SetString(string key, string value) => Values[key] = value;
	public static string GetString(string key) => GetString(key, "");
	public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) ? v : defaultValue;
	public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
	public static int GetInt(string key) => GetInt(key, 0);
	/// <summary>
	/// Values are untyped text here, so GetInt parses text stored by SetString; Unity keeps the
	/// types apart and returns the default on such a mismatch.
	/// </summary>
	public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;

	public static void Save()
	{
		if (values == null) return;
		Directory.CreateDirectory(EngineRuntime.DataPath);
		File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
	}
}
