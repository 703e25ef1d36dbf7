// Stand-in for the Firestore SDK's entry point: a local document store (see DocumentStore), collections and documents by
// path, batches and transactions. Its tasks complete before they are returned.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Firestore
{
    public sealed class FirebaseFirestore
    {
        private static FirebaseFirestore _defaultInstance;
        private DocumentStore _store;

        private FirebaseFirestore()
        {
        }

        public static FirebaseFirestore DefaultInstance => _defaultInstance ?? (_defaultInstance = new FirebaseFirestore());

        public FirebaseFirestoreSettings Settings { get; } = new FirebaseFirestoreSettings();

        internal DocumentStore Store => _store ?? (_store = new DocumentStore(this, StandInData.SubFolder("firestore")));

        public CollectionReference Collection(string path)
        {
            string[] segments = Split(path);
            if (segments.Length % 2 != 1)
            {
                throw new ArgumentException($"Invalid collection path: {path}");
            }
            return new CollectionReference(this, string.Join("/", segments));
        }

        public DocumentReference Document(string path)
        {
            string[] segments = Split(path);
            if (segments.Length == 0 || segments.Length % 2 != 0)
            {
                throw new ArgumentException($"Invalid document path: {path}");
            }
            return new DocumentReference(this, string.Join("/", segments));
        }

        public WriteBatch StartBatch()
        {
            return new WriteBatch(this);
        }

        /// <summary>
        /// Runs the callback with a transaction: its reads see the store, its writes are applied together at the end,
        /// and the callback runs again (up to five times) when a document it read was written meanwhile.
        /// </summary>
        public async Task<T> RunTransactionAsync<T>(Func<Transaction, Task<T>> callback)
        {
            for (int attempt = 0; ; attempt++)
            {
                var transaction = new Transaction(this);
                T result = await callback(transaction);
                if (Store.Commit(transaction.Writes, transaction.ReadVersions))
                {
                    return result;
                }
                if (attempt == 4)
                {
                    throw new FirestoreException(FirestoreError.Aborted, "The transaction's documents kept changing.");
                }
            }
        }

        internal static string[] Split(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A Firestore path can't be empty.");
            }
            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                throw new ArgumentException($"Invalid Firestore path: {path}");
            }
            return segments;
        }

        /// <summary>Host and test helper: writes a document as SetAsync would, without a task.</summary>
        public static void Seed(string documentPath, IDictionary<string, object> data)
        {
            DefaultInstance.Document(documentPath).SetAsync(data).GetAwaiter().GetResult();
        }

        /// <summary>Host and test helper: the folder where the documents are saved.</summary>
        public static string DataFolder => Path.Combine(StandInData.Folder, "firestore");
    }
}
