using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreBex.Helpers
{
    /// <summary>
    /// Turns a CSV table into a JSON array of objects and back. The first row names the columns;
    /// every later row is one object. A cell that reads as JSON (a number, true, false, null, or
    /// a quoted string, list or object such as "[1,2]") keeps that value; any other cell is a
    /// string, and an empty cell is left out. Cells follow the usual CSV quoting: a cell in double
    /// quotes may hold separators, and "" inside it stands for one quote.
    /// For example "kind,probability\nwin,0.5" gives [{"kind":"win","probability":0.5}].
    /// </summary>
    public static class CsvReader
    {
        public static string GetJson(string csv, char rowSeparator, char columnSeparator)
        {
            var rows = ReadRows(csv, rowSeparator, columnSeparator);
            var result = new JArray();
            if (rows.Count == 0)
            {
                return result.ToString(Formatting.None);
            }
            var header = rows[0];
            for (int rowIndex = 1; rowIndex < rows.Count; rowIndex++)
            {
                var row = rows[rowIndex];
                var item = new JObject();
                for (int column = 0; column < header.Count && column < row.Count; column++)
                {
                    if (row[column].Length == 0)
                    {
                        continue;
                    }
                    item[header[column].Trim()] = ToToken(row[column]);
                }
                result.Add(item);
            }
            return result.ToString(Formatting.None);
        }

        /// <summary>
        /// The reverse of GetJson with ',' and '\n': the columns are every property name met, in
        /// order; strings are written as they are and other values as JSON. Empty text gives an
        /// empty table.
        /// </summary>
        public static string GetCsvFromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return string.Empty;
            }
            var items = JArray.Parse(json);
            var header = new List<string>();
            foreach (var item in items.Children<JObject>())
            {
                foreach (var property in item.Properties())
                {
                    if (!header.Contains(property.Name))
                    {
                        header.Add(property.Name);
                    }
                }
            }
            var csv = new StringBuilder();
            AppendRow(csv, header);
            foreach (var item in items.Children<JObject>())
            {
                var row = new List<string>();
                foreach (var name in header)
                {
                    var value = item[name];
                    if (value == null || value.Type == JTokenType.Null)
                    {
                        row.Add(string.Empty);
                    }
                    else if (value.Type == JTokenType.String)
                    {
                        row.Add((string)value);
                    }
                    else
                    {
                        row.Add(value.ToString(Formatting.None));
                    }
                }
                AppendRow(csv, row);
            }
            return csv.ToString();
        }

        private static void AppendRow(StringBuilder csv, List<string> cells)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                if (i > 0)
                {
                    csv.Append(',');
                }
                var cell = cells[i];
                if (cell.IndexOfAny(new[] { ',', '"', '\n', '\r' }) > -1)
                {
                    cell = "\"" + cell.Replace("\"", "\"\"") + "\"";
                }
                csv.Append(cell);
            }
            csv.Append('\n');
        }

        private static JToken ToToken(string cell)
        {
            var text = cell.Trim();
            var first = text.Length > 0 ? text[0] : ' ';
            var looksLikeJson = first == '[' || first == '{' || first == '"' || first == '-' || char.IsDigit(first)
                                || text == "true" || text == "false" || text == "null";
            if (looksLikeJson)
            {
                try
                {
                    return JToken.Parse(text);
                }
                catch (JsonReaderException)
                {
                }
            }
            return new JValue(cell);
        }

        /// <summary>
        /// Splits into rows of cells, honouring quotes; a '\r' before a row end is dropped and
        /// blank rows are skipped.
        /// </summary>
        private static List<List<string>> ReadRows(string csv, char rowSeparator, char columnSeparator)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                var c = csv[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (i + 1 < csv.Length && csv[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == columnSeparator)
                {
                    row.Add(cell.ToString());
                    cell.Length = 0;
                }
                else if (c == rowSeparator)
                {
                    EndRow(rows, row, cell);
                    row = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }
            EndRow(rows, row, cell);
            return rows;
        }

        private static void EndRow(List<List<string>> rows, List<string> row, StringBuilder cell)
        {
            var last = cell.ToString();
            if (last.EndsWith("\r"))
            {
                last = last.Substring(0, last.Length - 1);
            }
            cell.Length = 0;
            row.Add(last);
            if (row.Count == 1 && row[0].Length == 0)
            {
                return;
            }
            rows.Add(row);
        }
    }
}
