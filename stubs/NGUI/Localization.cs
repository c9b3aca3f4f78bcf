// Stand-in for NGUI's Localization: reads the table src/Resources/Localization.csv (KEY, then one column per language; \n in a cell is a line break)
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class Localization
{
    private static List<string> _languages;
    private static Dictionary<string, string[]> _table;
    private static string _language;

    // The column in use; unknown names are ignored. Starts at the first language column.
    public static string language
    {
        get { Load(); return _language; }
        set { Load(); if (_languages.Contains(value)) _language = value; }
    }

    // The key itself when the table lacks it; an empty cell falls back to the first language.
    public static string Get(string key)
    {
        Load();
        string[] row;
        if (key == null || !_table.TryGetValue(key, out row))
        {
            return key;
        }
        int index = _languages.IndexOf(_language);
        string value = index < row.Length ? row[index] : string.Empty;
        return value.Length > 0 ? value : (row.Length > 0 && row[0].Length > 0 ? row[0] : key);
    }

    private static void Load()
    {
        if (_table != null)
        {
            return;
        }
        _table = new Dictionary<string, string[]>();
        _languages = new List<string>();
        string path = StandInFiles.Find("Resources/Localization.csv", "src/Resources/Localization.csv");
        List<string[]> rows = path != null ? ParseCsv(File.ReadAllText(path)) : new List<string[]>();
        for (int i = 0; i < rows.Count; i++)
        {
            string[] row = rows[i];
            if (i == 0)
            {
                for (int c = 1; c < row.Length; c++) _languages.Add(row[c]);
            }
            else if (row[0].Length > 0)
            {
                _table[row[0]] = Array.ConvertAll(row.AsSpan(1).ToArray(), v => v.Replace("\\n", "\n"));
            }
        }
        if (_languages.Count == 0) _languages.Add("English");
        _language = _languages[0];
    }

    private static List<string[]> ParseCsv(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"') cell.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(cell.ToString()); cell.Clear();
                rows.Add(row.ToArray()); row.Clear();
            }
            else cell.Append(c);
        }
        if (cell.Length > 0 || row.Count > 0)
        {
            row.Add(cell.ToString());
            rows.Add(row.ToArray());
        }
        return rows;
    }
}

// Finds a data file of the stand-ins: in the program's output folder, else in the source tree above it.
internal static class StandInFiles
{
    public static string Find(string inOutput, string inSource)
    {
        string path = Path.Combine(AppContext.BaseDirectory, inOutput);
        if (File.Exists(path)) return path;
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                path = Path.Combine(dir.FullName, inSource);
                if (File.Exists(path)) return path;
            }
        }
        return null;
    }
}
