// Stand-in for where Unity's Windows player keeps PlayerPrefs: the current user's registry key
// Software\<Application.companyName>\<Application.productName>, each value named after its key plus "_h" and the key's
// hash, strings as UTF-8 bytes ending in a NUL, ints as DWORDs, floats as 8-byte doubles. .NET has no registry off
// Windows, so the key is written where Mono keeps the current user's registry on this machine
// (<home>/.mono/registry/CurrentUser/<key path in lower case>/values.xml), which a Mono program such as the companion
// reads through Microsoft.Win32.Registry. PlayerPrefs.Save writes it when the game runs as the Windows player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    static class PlayerPrefsRegistry
    {
        public static string KeyPath => $@"Software\{Application.companyName}\{Application.productName}";

        public static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mono", "registry",
            "CurrentUser", KeyPath.Replace('\\', '/').ToLowerInvariant());

        /// <summary>Replaces the key's values with the preferences.</summary>
        public static void Write(IDictionary<string, JToken> prefs)
        {
            try
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllText(Path.Combine(Folder, "values.xml"), new XElement("values", prefs.Select(p => Value(p.Key, p.Value))).ToString());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogWarning($"PlayerPrefs not written to the registry store {Folder}: {e.Message}");
            }
        }

        static XElement Value(string key, JToken value)
        {
            string name = key + "_h" + Hash(key);
            if (value.Type == JTokenType.Integer) return new XElement("value", new XAttribute("name", name), new XAttribute("type", "int"), (int)value);
            byte[] bytes = value.Type == JTokenType.Float ? BitConverter.GetBytes((double)value) : Encoding.UTF8.GetBytes((string)value + "\0");
            return new XElement("value", new XAttribute("name", name), new XAttribute("type", "bytearray"), Convert.ToBase64String(bytes));
        }

        static uint Hash(string key)
        {
            uint hash = 5381;
            foreach (char c in key) hash = hash * 33 ^ c;
            return hash;
        }
    }
}
