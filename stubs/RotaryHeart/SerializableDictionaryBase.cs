// Stand-in for RotaryHeart's SerializableDictionaryBase (RotaryHeart.Lib.SerializableDictionary):
// a DrawableDictionary whose entries live in a plain Dictionary.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : DrawableDictionary
    {
        [SerializeField] Dictionary<TKey, TValue> entries = new Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
            get => entries[key];
            set => entries[key] = value;
        }

        public bool ContainsKey(TKey key) => entries.ContainsKey(key);
    }
}
