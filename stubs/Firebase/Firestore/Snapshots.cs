// Stand-in for the Firestore SDK's snapshots: a document's fields as read from the local store, and a query's documents.
using System.Collections.Generic;

namespace Firebase.Firestore
{
    public sealed class DocumentSnapshot
    {
        private readonly Dictionary<string, object> _data;

        internal DocumentSnapshot(DocumentReference reference, Dictionary<string, object> data)
        {
            Reference = reference;
            _data = data;
        }

        public DocumentReference Reference { get; }

        public string Id => Reference.Id;

        public bool Exists => _data != null;

        public SnapshotMetadata Metadata { get; } = new SnapshotMetadata();

        /// <summary>A copy of the fields, or null when the document doesn't exist.</summary>
        public Dictionary<string, object> ToDictionary(ServerTimestampBehavior serverTimestampBehavior = ServerTimestampBehavior.None)
        {
            return _data == null ? null : Values.CopyMap(_data);
        }

        /// <summary>The value at a dotted field path, read as T; false when the field is missing.</summary>
        public bool TryGetValue<T>(string path, out T value, ServerTimestampBehavior serverTimestampBehavior = ServerTimestampBehavior.None)
        {
            if (!Values.TryGetPath(_data, path, out object stored))
            {
                value = default;
                return false;
            }
            value = (T)Values.ConvertTo(stored, typeof(T));
            return true;
        }
    }

    public sealed class QuerySnapshot
    {
        private readonly List<DocumentSnapshot> _documents;

        internal QuerySnapshot(List<DocumentSnapshot> documents)
        {
            _documents = documents;
        }

        public IEnumerable<DocumentSnapshot> Documents => _documents;

        public int Count => _documents.Count;

        public DocumentSnapshot this[int index] => _documents[index];
    }
}
