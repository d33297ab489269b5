// Stand-in for I2 Localization: terms come from L10NTerms.csv next to the assemblies
// (first line "Key,<Language1>,<Language2>...", then one key per line; "" quotes allowed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> _languages;
        static Dictionary<string, List<string>> _terms;
        static string _current;

        /// <summary>Defaults to the first language column.</summary>
        public static string CurrentLanguage
        {
            get { Load(); return _current; }
            set { Load(); _current = value; }
        }

        internal static string Term(string key)
        {
            Load();
            List<string> row;
            int col = _languages.IndexOf(_current);
            if (key == null || col < 0 || !_terms.TryGetValue(key, out row) || col >= row.Count) return "";
            return row[col];
        }

        static void Load()
        {
            if (_terms != null) return;
            _languages = new List<string>();
            _terms = new Dictionary<string, List<string>>();
            // Terms are read once, on first use, from a csv file beside the assemblies; I2
            // Localization itself takes them from its language source assets.
            string path = Path.Combine(AppContext.BaseDirectory, "L10NTerms.csv");
            if (!File.Exists(path))
            {
                Debug.LogWarning("Localization: " + path + " not found");
                return;
            }
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                List<string> cells = Split(lines[i]);
                if (cells.Count < 2) continue;
                string key = cells[0];
                cells.RemoveAt(0);
                if (i == 0) _languages = cells;
                else _terms[key] = cells;
            }
            if (_current == null && _languages.Count > 0) _current = _languages[0];
        }

        // One csv line; cells may be quoted, with "" for a quote inside.
        static List<string> Split(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c != '"') cell.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { cells.Add(cell.ToString()); cell.Clear(); }
                else cell.Append(c);
            }
            cells.Add(cell.ToString());
            return cells;
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>The term for the current language, or "" when missing.</summary>
        public static string Get(string key) { return LocalizationManager.Term(key); }
    }
}
