/*
 * A Dictionary that Unity and .NET serialization can store, by mirroring its entries into parallel
 * key and value lists. Before Unity serializes, and in GetObjectData, the lists are rebuilt from
 * the entries. After Unity deserializes, and in the deserialization constructor, the entries are
 * rebuilt from the lists. Between those calls the lists are only a snapshot and do not follow
 * later edits.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using UnityEngine;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

    public SerializableDictionary() { }

    public SerializableDictionary(Dictionary<TKey, TValue> dictionary)
    {
        foreach (KeyValuePair<TKey, TValue> value in dictionary)
        {
            Add(value.Key, value.Value);
        }
    }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context)
    {
        keys = (List<TKey>)info.GetValue("keys", typeof(List<TKey>));
        values = (List<TValue>)info.GetValue("values", typeof(List<TValue>));

        TranslateFromSerializable();
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        TranslateToSerializable();

        info.AddValue("keys", keys, typeof(List<TKey>));
        info.AddValue("values", values, typeof(List<TValue>));
    }

    public void OnBeforeSerialize()
    {
        TranslateToSerializable();
    }

    public void OnAfterDeserialize()
    {
        TranslateFromSerializable();
    }

    private void TranslateToSerializable()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<TKey, TValue> item in this)
        {
            keys.Add(item.Key);
            values.Add(item.Value);
        }
    }

    private void TranslateFromSerializable()
    {
        Clear();
        // Mismatched counts leave the dictionary empty and log an error instead of pairing keys
        // with the wrong values.
        if (keys.Count != values.Count)
        {
            Debug.LogError($@">>>SerializableDictionary: There are {keys.Count} keys and {values.Count} values after deserialization. Make sure that both key and value types are serializable.");
            return;
        }

        for (var i = 0; i < keys.Count; i++)
        {
            // Add throws if the key list holds a duplicate.
            Add(keys[i], values[i]);
        }
    }
}
