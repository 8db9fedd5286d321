/*
 * Stand-in for Code Stage's Anti-Cheat Toolkit ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes):
 * saved preferences. Values are kept plainly (nothing is obscured; the crypto key is only kept) and
 * written to <Application.persistentDataPath>/prefs.json on Save; the file is read on first use.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        #region Private Fields

        private const string FileName = "prefs.json";

        private static Dictionary<string, object> m_Values;

        #endregion

        #region Public Methods

        public static string CryptoKey = string.Empty;

        public static bool HasKey(string _Key)
        {
            return Values.ContainsKey(_Key);
        }

        public static int GetInt(string _Key)
        {
            object Value;
            return (Values.TryGetValue(_Key, out Value) && Value is int) ? (int)Value : 0;
        }

        public static void SetInt(string _Key, int _Value)
        {
            Values[_Key] = _Value;
        }

        public static bool GetBool(string _Key)
        {
            object Value;
            return Values.TryGetValue(_Key, out Value) && Value is bool && (bool)Value;
        }

        public static void SetBool(string _Key, bool _Value)
        {
            Values[_Key] = _Value;
        }

        /// <summary>
        /// This is the only write to disk here, whereas the PlayerPrefs behind ObscuredPrefs are
        /// also saved when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// Forgets the values in memory (as a restarted app); the next use reads the file again.
        /// </summary>
        public static void Reset()
        {
            m_Values = null;
            CryptoKey = string.Empty;
        }

        #endregion

        #region Private Methods

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = Load();
                }
                return m_Values;
            }
        }

        private static Dictionary<string, object> Load()
        {
            Dictionary<string, object> Loaded = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
            {
                return Loaded;
            }

            using (JsonDocument Document = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (JsonProperty Item in Document.RootElement.EnumerateObject())
                {
                    if (Item.Value.ValueKind == JsonValueKind.Number)
                    {
                        Loaded[Item.Name] = Item.Value.GetInt32();
                    }
                    else if ((Item.Value.ValueKind == JsonValueKind.True) || (Item.Value.ValueKind == JsonValueKind.False))
                    {
                        Loaded[Item.Name] = Item.Value.GetBoolean();
                    }
                }
            }
            return Loaded;
        }

        #endregion
    }
}
