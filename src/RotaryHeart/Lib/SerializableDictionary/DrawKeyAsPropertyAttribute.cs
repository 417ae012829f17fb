/*
 * Marker attribute for fields; it carries no data, so only its presence can be checked.
 */
using System;
// ReSharper disable once CheckNamespace
namespace RotaryHeart.Lib.SerializableDictionary {
    [AttributeUsage(AttributeTargets.Field)]
    public class DrawKeyAsPropertyAttribute : Attribute {
        public DrawKeyAsPropertyAttribute() {
        }
    }
}
