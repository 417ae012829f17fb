/*
 * Declares an empty serializable ReorderableList, plus an abstract base holding one list and one
 * RequiredReferences asset.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace RotaryHeart.Lib.SerializableDictionary {
    [System.Serializable]
    public class ReorderableList {
    }

    public abstract class DrawableDictionary {
        public ReorderableList reorderableList;
        public RequiredReferences reqReferences;
    }
}
