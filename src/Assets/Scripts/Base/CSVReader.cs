/*
 * Loads a comma-separated text asset from Resources. Each non-blank row after the header becomes a
 * dictionary keyed by the trimmed header names, holding trimmed string values. A missing asset
 * gives an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSVReader
{
    public static List<Dictionary<string, object>> Read(string file)
    {
        List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
        TextAsset data = Resources.Load(file, typeof(TextAsset)) as TextAsset;
        if (data == null)
        {
            return list;
        }

        // Carriage returns are stripped so that CRLF and LF files both split into rows. Values are
        // not unquoted, so a comma inside a value splits it.
        string[] lines = data.text.Replace("\r", "").Split('\n');
        string[] header = lines[0].Split(',');
        for (int i = 1; i < lines.Length; i++)
        {
            string[] values = lines[i].Split(',');
            if (lines[i].Trim().Length == 0)
            {
                continue;
            }

            Dictionary<string, object> entry = new Dictionary<string, object>();
            // A short row gets fewer keys, and values beyond the header are dropped. With header
            // A,B,C, the row 1,2 gives A = "1" and B = "2".
            for (int j = 0; j < header.Length && j < values.Length; j++)
            {
                entry[header[j].Trim()] = values[j].Trim();
            }
            list.Add(entry);
        }
        return list;
    }
}
