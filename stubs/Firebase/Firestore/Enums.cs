// Stand-in for the Firestore SDK's small types: read sources, server-timestamp behaviour, set options, snapshot metadata,
// settings, the mapping attributes and the error it throws. The local store has no cache and no pending server
// timestamps, so Source and ServerTimestampBehavior change nothing.
using System;

namespace Firebase.Firestore
{
    public enum Source
    {
        Default,
        Server,
        Cache
    }

    public enum ServerTimestampBehavior
    {
        None,
        Estimate,
        Previous
    }

    public sealed class SetOptions
    {
        private SetOptions()
        {
        }

        /// <summary>Merges the given data into the document's fields (maps deeply) instead of replacing the document.</summary>
        public static SetOptions MergeAll { get; } = new SetOptions();
    }

    public sealed class SnapshotMetadata
    {
        internal SnapshotMetadata()
        {
        }

        public bool IsFromCache => false;
    }

    public sealed class FirebaseFirestoreSettings
    {
        public bool PersistenceEnabled { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class FirestoreDataAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class FirestorePropertyAttribute : Attribute
    {
        public FirestorePropertyAttribute()
        {
        }

        public FirestorePropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public enum FirestoreError
    {
        NotFound = 5,
        Aborted = 10
    }

    public sealed class FirestoreException : Exception
    {
        internal FirestoreException(FirestoreError errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public FirestoreError ErrorCode { get; }
    }
}
