/*
 * Pairs a string key with a typed value that Firestore can map, and copies both into a
 * KeyValue<T>.
 */
using Firebase.Firestore;

/// <summary>
/// Firestore-serializable key/value pair.
/// </summary>
[FirestoreData]
public class KeyValueFS<T>
{
    [FirestoreProperty]
    public string Key { get; set; }

    [FirestoreProperty]
    public T Value { get; set; }

    public KeyValue<T> ToKeyValue()
    {
        return new KeyValue<T> { key = Key, value = Value };
    }
}
