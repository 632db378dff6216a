using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Dictionary that Unity's serializer and JsonUtility keep as two lists, keys and values, in
/// the same order. Unity does not serialize generic types, so declare a [Serializable] subclass
/// that closes the type arguments (StringDictionary, DictStringJson).
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    List<TKey> keys = new List<TKey>();
    [SerializeField]
    List<TValue> values = new List<TValue>();

    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        Clear();
        for (int i = 0; i < keys.Count; i++)
        {
            Add(keys[i], values[i]);
        }
    }
}
