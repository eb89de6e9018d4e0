// Replacement for the cloud spreadsheet service: reads the balance sheets as CSV files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

public static class LANRIDORCloud
{
    // Reads <build output>/<cloudId>/<sheetName>.csv: the header row names T's public fields
    // (int, float or string), each further non-empty row becomes a new T.
    public static T[] ReadSheet<T>(string cloudId, string sheetName) where T : new()
    {
        string path = Path.Combine(AppContext.BaseDirectory, cloudId, sheetName + ".csv");
        string[] lines = File.ReadAllLines(path);
        List<string> header = SplitRow(lines[0]);
        var fields = new FieldInfo[header.Count];
        for (int c = 0; c < header.Count; c++)
        {
            fields[c] = typeof(T).GetField(header[c].Trim(), BindingFlags.Public | BindingFlags.Instance);
            if (fields[c] == null)
            {
                throw new InvalidDataException(path + ": " + typeof(T).Name + " has no public field '" + header[c] + "'");
            }
        }

        var rows = new List<T>();
        for (int l = 1; l < lines.Length; l++)
        {
            if (lines[l].Trim().Length == 0)
            {
                continue;
            }
            List<string> cells = SplitRow(lines[l]);
            if (cells.Count != fields.Length)
            {
                throw new InvalidDataException(path + ":" + (l + 1) + ": " + cells.Count + " cells, the header has " + fields.Length);
            }
            object row = new T();
            for (int c = 0; c < fields.Length; c++)
            {
                fields[c].SetValue(row, Parse(fields[c].FieldType, cells[c], path, l + 1));
            }
            rows.Add((T)row);
        }
        return rows.ToArray();
    }

    private static object Parse(Type type, string cell, string path, int line)
    {
        try
        {
            if (type == typeof(int))
            {
                return int.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            if (type == typeof(float))
            {
                return float.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
        catch (FormatException)
        {
            throw new InvalidDataException(path + ":" + line + ": '" + cell + "' is not a " + type.Name);
        }
        if (type == typeof(string))
        {
            return cell;
        }
        throw new NotSupportedException(path + ": fields of type " + type.Name + " are not read");
    }

    // Splits one CSV line on commas; a quoted cell may hold commas, and "" inside it is a quote.
    private static List<string> SplitRow(string line)
    {
        var cells = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char ch = line[i];
            if (quoted && ch == '"' && i + 1 < line.Length && line[i + 1] == '"')
            {
                cell.Append('"');
                i++;
            }
            else if (ch == '"')
            {
                quoted = !quoted;
            }
            else if (ch == ',' && !quoted)
            {
                cells.Add(cell.ToString());
                cell.Clear();
            }
            else
            {
                cell.Append(ch);
            }
        }
        cells.Add(cell.ToString());
        return cells;
    }
}
