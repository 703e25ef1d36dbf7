// Stand-in for the Firestore SDK's collection and document references: paths into the local store, with reads, writes
// (set with or without merge, update by field path, delete) and document listeners.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Firestore
{
    public sealed class CollectionReference : Query
    {
        internal CollectionReference(FirebaseFirestore firestore, string path) : base(firestore, path)
        {
        }

        public string Id => Path.Substring(Path.LastIndexOf('/') + 1);

        public string Path => CollectionPath;

        /// <summary>The document that holds this collection, or null for a root collection.</summary>
        public DocumentReference Parent
        {
            get
            {
                int slash = Path.LastIndexOf('/');
                return slash < 0 ? null : Firestore.Document(Path.Substring(0, slash));
            }
        }

        /// <summary>A new document with a generated id.</summary>
        public DocumentReference Document()
        {
            return Document(Guid.NewGuid().ToString("N").Substring(0, 20));
        }

        public DocumentReference Document(string path)
        {
            return Firestore.Document(Path + "/" + path);
        }
    }

    public sealed class DocumentReference : IEquatable<DocumentReference>
    {
        internal DocumentReference(FirebaseFirestore firestore, string path)
        {
            Firestore = firestore;
            Path = path;
        }

        internal FirebaseFirestore Firestore { get; }

        public string Path { get; }

        public string Id => Path.Substring(Path.LastIndexOf('/') + 1);

        public CollectionReference Parent => Firestore.Collection(Path.Substring(0, Path.LastIndexOf('/')));

        public CollectionReference Collection(string path)
        {
            return Firestore.Collection(Path + "/" + path);
        }

        public Task<DocumentSnapshot> GetSnapshotAsync(Source source = Source.Default)
        {
            return Task.FromResult(Snapshot());
        }

        public Task SetAsync(object documentData, SetOptions options = null)
        {
            return Write(Writes.Set(documentData, options));
        }

        public Task UpdateAsync(IDictionary<string, object> updates)
        {
            return Write(Writes.Update(this, updates));
        }

        public Task UpdateAsync(string field, object value)
        {
            return UpdateAsync(new Dictionary<string, object> { { field, value } });
        }

        public Task DeleteAsync()
        {
            return Write(_ => null);
        }

        /// <summary>Calls back at once with the document as it is, then after every write to it, until stopped.</summary>
        public ListenerRegistration Listen(Action<DocumentSnapshot> callback)
        {
            return new ListenerRegistration(Firestore.Store, Firestore.Store.AddListener(Path, callback));
        }

        internal DocumentSnapshot Snapshot()
        {
            return new DocumentSnapshot(this, Firestore.Store.Read(Path, out _));
        }

        private Task Write(Func<Dictionary<string, object>, Dictionary<string, object>> write)
        {
            try
            {
                Firestore.Store.Commit(new List<(string, Func<Dictionary<string, object>, Dictionary<string, object>>)> { (Path, write) });
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public bool Equals(DocumentReference other)
        {
            return other != null && other.Path == Path && ReferenceEquals(other.Firestore, Firestore);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DocumentReference);
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }

        public override string ToString()
        {
            return Path;
        }
    }

    public sealed class ListenerRegistration
    {
        private readonly DocumentStore _store;
        private readonly DocumentStore.Listener _listener;

        internal ListenerRegistration(DocumentStore store, DocumentStore.Listener listener)
        {
            _store = store;
            _listener = listener;
        }

        public void Stop()
        {
            _store.RemoveListener(_listener);
        }
    }

    /// <summary>The writes that documents, batches and transactions share: each turns the current fields into the new ones.</summary>
    internal static class Writes
    {
        public static Func<Dictionary<string, object>, Dictionary<string, object>> Set(object documentData, SetOptions options)
        {
            if (!(Values.ToStored(documentData, true) is Dictionary<string, object> data))
            {
                throw new ArgumentException("A document's data must be a map or a [FirestoreData] object.");
            }
            return current =>
            {
                var result = options == SetOptions.MergeAll && current != null ? current : new Dictionary<string, object>();
                Values.Merge(result, data);
                return result;
            };
        }

        public static Func<Dictionary<string, object>, Dictionary<string, object>> Update(DocumentReference document, IDictionary<string, object> updates)
        {
            var stored = new List<KeyValuePair<string, object>>();
            foreach (KeyValuePair<string, object> update in updates)
            {
                stored.Add(new KeyValuePair<string, object>(update.Key, Values.ToStored(update.Value, true)));
            }
            return current =>
            {
                if (current == null)
                {
                    throw new FirestoreException(FirestoreError.NotFound, $"No document to update: {document.Path}");
                }
                foreach (KeyValuePair<string, object> update in stored)
                {
                    Values.SetPath(current, update.Key, update.Value);
                }
                return current;
            };
        }
    }
}
