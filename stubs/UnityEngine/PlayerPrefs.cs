// Stand-in for the Unity engine: PlayerPrefs, kept in memory and written to playerprefs.txt in Application.persistentDataPath on Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? string.Empty);

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

        public static bool HasKey(string key) { lock (s_Lock) return Values().ContainsKey(key ?? string.Empty); }
        public static void DeleteKey(string key) { lock (s_Lock) Values().Remove(key ?? string.Empty); }

        /// <summary>
        /// Writes every value to a tab-separated text file, with an int, float or string tag, key
        /// and value on each line. Unity keeps PlayerPrefs in a platform store instead, such as the
        /// registry on Windows.
        /// </summary>
        public static void Save()
        {
            lock (s_Lock)
            {
                var values = Values();
                var sb = new StringBuilder();
                foreach (var pair in values)
                {
                    string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                    string text = pair.Value is float f ? f.ToString("R", Inv) : Convert.ToString(pair.Value, Inv);
                    sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
                }
                Directory.CreateDirectory(s_LoadedFrom);
                string path = Path.Combine(s_LoadedFrom, FileName);
                string temp = path + ".tmp";
                File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
                File.Move(temp, path, true);
            }
        }

        // Unsaved values are dropped, as when the game is started afresh (StandIn.Reset).
        internal static void Forget() { lock (s_Lock) { s_Values = null; s_LoadedFrom = null; } }

        static void Set(string key, object value) { lock (s_Lock) Values()[key ?? string.Empty] = value; }

        // A key holding another type than asked for gives the default, as in Unity.
        static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock) return Values().TryGetValue(key ?? string.Empty, out object v) && v is T t ? t : defaultValue;
        }

        // Loaded on first use, and again whenever persistentDataPath has been pointed elsewhere.
        static Dictionary<string, object> Values()
        {
            string folder = Application.persistentDataPath;
            if (s_Values != null && s_LoadedFrom == folder) return s_Values;
            s_Values = new Dictionary<string, object>();
            s_LoadedFrom = folder;
            string path = Path.Combine(folder, FileName);
            if (!File.Exists(path)) return s_Values;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), text = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "int": if (int.TryParse(text, NumberStyles.Integer, Inv, out int i)) s_Values[key] = i; break;
                    case "float": if (float.TryParse(text, NumberStyles.Float, Inv, out float f)) s_Values[key] = f; break;
                    case "string": s_Values[key] = text; break;
                }
            }
            return s_Values;
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                char e = s[++i];
                sb.Append(e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e);
            }
            return sb.ToString();
        }
    }
}
