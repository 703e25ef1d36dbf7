// Stand-in for the Firestore server: the documents kept in memory by path and saved one JSON file a document under the
// stand-in's "firestore" folder (<folder>/firestore/<collection>/<document>.json, path segments URI-escaped), with the
// listeners that hear about writes (called on the main thread, see MainThread). Every write goes to disk before its task completes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Firestore
{
    internal sealed class DocumentStore
    {
        private readonly object _lock = new object();
        private readonly FirebaseFirestore _firestore;
        private readonly string _folder;
        private readonly Dictionary<string, Dictionary<string, object>> _documents = new Dictionary<string, Dictionary<string, object>>();
        private readonly Dictionary<string, long> _versions = new Dictionary<string, long>();
        private readonly List<Listener> _listeners = new List<Listener>();

        internal sealed class Listener
        {
            public string DocumentPath;
            public Action<DocumentSnapshot> Callback;
            public bool Stopped;
        }

        public DocumentStore(FirebaseFirestore firestore, string folder)
        {
            _firestore = firestore;
            _folder = folder;
            Load();
        }

        public string Folder => _folder;

        /// <summary>A copy of the document's fields, or null when there is none; version is 0 for a missing document.</summary>
        public Dictionary<string, object> Read(string path, out long version)
        {
            lock (_lock)
            {
                _versions.TryGetValue(path, out version);
                return _documents.TryGetValue(path, out Dictionary<string, object> data) ? Values.CopyMap(data) : null;
            }
        }

        /// <summary>Copies of the documents directly in a collection, by id.</summary>
        public List<(string path, Dictionary<string, object> data)> ReadCollection(string collectionPath)
        {
            string prefix = collectionPath + "/";
            lock (_lock)
            {
                return _documents
                    .Where(kv => kv.Key.StartsWith(prefix, StringComparison.Ordinal) && kv.Key.IndexOf('/', prefix.Length) < 0)
                    .OrderBy(kv => kv.Key, StringComparer.Ordinal)
                    .Select(kv => (kv.Key, Values.CopyMap(kv.Value)))
                    .ToList();
            }
        }

        /// <summary>
        /// Applies writes all at once: each takes the document's current fields (or null) and gives the new fields (or null to delete).
        /// With expected versions (a transaction's reads), nothing is written and false comes back if any of them moved.
        /// </summary>
        public bool Commit(IList<(string path, Func<Dictionary<string, object>, Dictionary<string, object>> write)> writes, IDictionary<string, long> expectedVersions = null)
        {
            var changed = new List<string>();
            lock (_lock)
            {
                if (expectedVersions != null)
                {
                    foreach (KeyValuePair<string, long> expected in expectedVersions)
                    {
                        _versions.TryGetValue(expected.Key, out long version);
                        if (version != expected.Value)
                        {
                            return false;
                        }
                    }
                }

                // Every write is worked out first, so that a failing one (an update of a missing document) writes nothing.
                var results = new Dictionary<string, Dictionary<string, object>>();
                foreach ((string path, Func<Dictionary<string, object>, Dictionary<string, object>> write) in writes)
                {
                    Dictionary<string, object> current = results.ContainsKey(path)
                        ? results[path]
                        : (_documents.TryGetValue(path, out Dictionary<string, object> stored) ? Values.CopyMap(stored) : null);
                    results[path] = write(current);
                }

                foreach (KeyValuePair<string, Dictionary<string, object>> result in results)
                {
                    if (result.Value == null)
                    {
                        _documents.Remove(result.Key);
                    }
                    else
                    {
                        _documents[result.Key] = result.Value;
                    }
                    _versions.TryGetValue(result.Key, out long version);
                    _versions[result.Key] = version + 1;
                    Save(result.Key, result.Value);
                    changed.Add(result.Key);
                }
            }

            foreach (string path in changed)
            {
                Notify(path);
            }
            return true;
        }

        public Listener AddListener(string documentPath, Action<DocumentSnapshot> callback)
        {
            var listener = new Listener { DocumentPath = documentPath, Callback = callback };
            lock (_lock)
            {
                _listeners.Add(listener);
            }
            Deliver(listener);
            return listener;
        }

        public void RemoveListener(Listener listener)
        {
            listener.Stopped = true;
            lock (_lock)
            {
                _listeners.Remove(listener);
            }
        }

        private void Notify(string path)
        {
            List<Listener> listeners;
            lock (_lock)
            {
                listeners = _listeners.Where(l => l.DocumentPath == path).ToList();
            }
            foreach (Listener listener in listeners)
            {
                Deliver(listener);
            }
        }

        /// <summary>Calls the listener later on the main thread with the document as it is then.</summary>
        private void Deliver(Listener listener)
        {
            MainThread.Post(() =>
            {
                if (!listener.Stopped)
                {
                    listener.Callback(_firestore.Document(listener.DocumentPath).Snapshot());
                }
            });
        }

        private string FileOf(string documentPath)
        {
            string[] segments = documentPath.Split('/').Select(Uri.EscapeDataString).ToArray();
            segments[segments.Length - 1] += ".json";
            return Path.Combine(new[] { _folder }.Concat(segments).ToArray());
        }

        private void Save(string documentPath, Dictionary<string, object> data)
        {
            string file = FileOf(documentPath);
            if (data == null)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                return;
            }
            StandInData.WriteAllText(file, Values.ToJson(data).ToString(Formatting.Indented));
        }

        private void Load()
        {
            if (!Directory.Exists(_folder))
            {
                return;
            }
            foreach (string file in Directory.EnumerateFiles(_folder, "*.json", SearchOption.AllDirectories))
            {
                string relative = file.Substring(_folder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                relative = relative.Substring(0, relative.Length - ".json".Length);
                string[] segments = relative.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Select(Uri.UnescapeDataString).ToArray();
                if (segments.Length % 2 != 0)
                {
                    continue;
                }
                _documents[string.Join("/", segments)] = (Dictionary<string, object>)Values.FromJson(ParseJson(File.ReadAllText(file)), _firestore);
            }
        }

        internal static JToken ParseJson(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
            {
                return JToken.ReadFrom(reader);
            }
        }
    }
}
