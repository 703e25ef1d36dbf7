// Stand-in for the Firestore SDK's batches and transactions: writes kept until they are applied to the local store together.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Firestore
{
    public sealed class WriteBatch
    {
        private readonly FirebaseFirestore _firestore;
        private readonly List<(string, Func<Dictionary<string, object>, Dictionary<string, object>>)> _writes =
            new List<(string, Func<Dictionary<string, object>, Dictionary<string, object>>)>();

        internal WriteBatch(FirebaseFirestore firestore)
        {
            _firestore = firestore;
        }

        public WriteBatch Set(DocumentReference document, object documentData, SetOptions options = null)
        {
            _writes.Add((document.Path, Writes.Set(documentData, options)));
            return this;
        }

        public Task CommitAsync()
        {
            try
            {
                _firestore.Store.Commit(_writes);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }

    public sealed class Transaction
    {
        private readonly FirebaseFirestore _firestore;

        internal Transaction(FirebaseFirestore firestore)
        {
            _firestore = firestore;
        }

        internal List<(string, Func<Dictionary<string, object>, Dictionary<string, object>>)> Writes { get; } =
            new List<(string, Func<Dictionary<string, object>, Dictionary<string, object>>)>();

        internal Dictionary<string, long> ReadVersions { get; } = new Dictionary<string, long>();

        public Task<DocumentSnapshot> GetSnapshotAsync(DocumentReference document)
        {
            Dictionary<string, object> data = _firestore.Store.Read(document.Path, out long version);
            ReadVersions[document.Path] = version;
            return Task.FromResult(new DocumentSnapshot(document, data));
        }

        public void Set(DocumentReference document, object documentData, SetOptions options = null)
        {
            Writes.Add((document.Path, Firestore.Writes.Set(documentData, options)));
        }
    }
}
