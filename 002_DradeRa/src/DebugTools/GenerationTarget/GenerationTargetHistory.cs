using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace DebugTools.GenerationTarget
{
    /// <summary>
    /// Local files of the generation target editor, one folder per training: a JSON snapshot of the
    /// stored infinite document before each upload, and the CSV export and import files.
    /// </summary>
    public static class GenerationTargetHistory
    {
        const string SNAPSHOT_EXTENSION = ".json";
        const string SNAPSHOT_TIME_FORMAT = "yyyyMMdd-HHmmss";

        public sealed class Entry
        {
            public string Path;
            public string Label;
        }

        public static string Folder(string trainingKey)
        {
            var folder = System.IO.Path.Combine(Application.persistentDataPath, "GenerationTarget", trainingKey);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string ImportPath(string trainingKey) => System.IO.Path.Combine(Folder(trainingKey), trainingKey + "_import.csv");

        public static string WriteExport(string trainingKey, string csv)
        {
            var path = System.IO.Path.Combine(Folder(trainingKey), trainingKey + "_export.csv");
            File.WriteAllText(path, csv);
            return path;
        }

        /// <summary>Writes the snapshot and returns its path; null when there is nothing stored yet.</summary>
        public static string Save(string trainingKey, Dictionary<string, object> stored)
        {
            if (stored == null) return null;
            var path = System.IO.Path.Combine(Folder(trainingKey), DateTime.Now.ToString(SNAPSHOT_TIME_FORMAT) + SNAPSHOT_EXTENSION);
            File.WriteAllText(path, JsonConvert.SerializeObject(stored, Formatting.Indented));
            return path;
        }

        /// <summary>Snapshots of the training, newest first.</summary>
        public static List<Entry> List(string trainingKey)
        {
            return Directory.GetFiles(Folder(trainingKey), "*" + SNAPSHOT_EXTENSION)
                .OrderByDescending(path => path, StringComparer.Ordinal)
                .Select(path => new Entry { Path = path, Label = System.IO.Path.GetFileNameWithoutExtension(path) })
                .ToList();
        }

        public static Dictionary<string, object> Load(Entry entry)
        {
            return (Dictionary<string, object>)ToPlain(JToken.Parse(File.ReadAllText(entry.Path)));
        }

        static object ToPlain(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    return obj.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JArray arr:
                    return arr.Select(ToPlain).ToList();
                case JValue val:
                    return val.Value;
                default:
                    return null;
            }
        }
    }
}
