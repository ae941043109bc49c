// Stand-in for UnityEngine.PlayerPrefs (Unity 4), ints only. In memory, or after Open(path) kept in that text file
// (one key=value a line), rewritten on every change as a device keeps them between runs.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        static string file;

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; Save(); }
        public static void DeleteAll() { ints.Clear(); Save(); }

        // Stand-in only: from now on the prefs live in this file.
        public static void Open(string path)
        {
            file = path;
            ints.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.LastIndexOf('=');
                if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) ints[line.Substring(0, eq)] = v;
            }
        }

        // Stand-in only: every key and value, for the start's "prefs" command.
        public static KeyValuePair<string, int>[] All() { return ints.OrderBy(p => p.Key, System.StringComparer.Ordinal).ToArray(); }

        static void Save()
        {
            if (file != null) File.WriteAllLines(file, ints.Select(p => p.Key + "=" + p.Value));
        }
    }
}
