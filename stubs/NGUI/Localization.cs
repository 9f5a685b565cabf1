// Stand-in for NGUI's Localization (the real plug-in is not available): texts from Resources/Localization.csv (KEY,<language>...).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    static string[] languages;
    static Dictionary<string, string[]> table;
    static string current;

    public static string language
    {
        get
        {
            Load();
            return current;
        }
        // Setting the language only stores the name here. NGUI also loads that language and tells
        // localized widgets to refresh.
        set { current = value; }
    }

    /// <summary>
    /// warnIfMissing is ignored here. NGUI logs a warning in the editor for a missing key when it
    /// is true.
    /// </summary>
    public static string Get(string key, bool warnIfMissing = true)
    {
        Load();
        string[] row;
        if (key == null || !table.TryGetValue(key, out row))
        {
            return key;
        }
        int column = System.Array.IndexOf(languages, current);
        string text = column >= 0 && column < row.Length ? row[column] : "";
        if (text == "")
        {
            text = row.Length > 0 ? row[0] : "";
        }
        return text == "" ? key : text;
    }

    static void Load()
    {
        if (table != null)
        {
            return;
        }
        table = new Dictionary<string, string[]>();
        TextAsset asset = Resources.Load("Localization") as TextAsset;
        List<string[]> rows = ReadCsv(asset != null ? asset.text : "");
        languages = rows.Count > 0 ? rows[0][1..] : new string[0];
        for (int i = 1; i < rows.Count; i++)
        {
            if (rows[i][0] != "")
            {
                table[rows[i][0]] = rows[i][1..];
            }
        }
        if (current == null && languages.Length > 0)
        {
            current = languages[0];
        }
    }

    static List<string[]> ReadCsv(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> row = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i <= text.Length; i++)
        {
            char c = i < text.Length ? text[i] : '\n';
            if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
            {
                cell.Append(c);
                i++;
            }
            else if (c == '"')
            {
                quoted = !quoted;
            }
            else if (!quoted && (c == ',' || c == '\n'))
            {
                row.Add(cell.ToString().Replace("\\n", "\n"));
                cell.Clear();
                if (c == '\n')
                {
                    if (row.Count > 1 || row[0] != "")
                    {
                        rows.Add(row.ToArray());
                    }
                    row.Clear();
                }
            }
            else if (c != '\r' || quoted)
            {
                cell.Append(c);
            }
        }
        return rows;
    }
}
