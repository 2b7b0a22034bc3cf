using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Dictionary that JsonUtility can write : its keys and values are kept in two lists
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    /// <summary>
    /// These lists only mirror the dictionary at each write and are read back once after a load.
    /// </summary>
    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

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
        // Lists of different lengths pair up only to the shorter one; a repeated key keeps its
        // last value.
        for (int i = 0; i < Math.Min(keys.Count, values.Count); i++)
        {
            this[keys[i]] = values[i];
        }
    }
}
