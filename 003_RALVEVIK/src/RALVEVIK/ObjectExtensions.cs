/*
 * Copies an object graph deeply by reflection. Copy starts CopyObject with a visited map keyed by
 * reference. CopyObject shallow-clones each reference with MemberwiseClone and records it. It then
 * replaces non-primitive array elements, and the instance fields of every type in the base chain,
 * with their own recursive copies. Through the visited map, references shared in the original stay
 * shared in the copy, and cycles end instead of recursing forever.
 */
using RALVEVIK.ArrayExtensions;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RALVEVIK
{
    /// <summary>
    /// Deep copy by reflection (the array walk is in ArrayExtensions.cs)
    /// </summary>
    public static class ObjectExtensions
    {
        public static T Copy<T>(this T original)
        {
            // Each Copy call gets a new visited map, so separate calls share no copied objects.
            return (T)CopyObject(original, new Dictionary<object, object>(ReferenceComparer.Instance));
        }

        private static object CopyObject(object original, IDictionary<object, object> visited)
        {
            if (original == null)
                return null;
            Type type = original.GetType();
            // These values are kept as they are, so the copy shares strings, delegates and Type
            // objects with the original.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Delegate).IsAssignableFrom(type) || original is Type)
                return original;
            // A reference that has already been reached returns its earlier copy; a graph where A
            // points to B and B back to A therefore yields one copy of each.
            if (visited.TryGetValue(original, out object done))
                return done;
            object copy = CloneShallow(original);
            // The copy is recorded before its fields are walked, so a reference back to this
            // object during the walk finds it. Value types are left out because each GetValue
            // returns a fresh box that would never be met again.
            if (!type.IsValueType)
                visited.Add(original, copy);
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                // Arrays of primitives, enums or strings are already complete after
                // MemberwiseClone; arrays of structs or references are walked.
                if (!(elementType.IsPrimitive || elementType.IsEnum || elementType == typeof(string)))
                {
                    Array copyArray = (Array)copy;
                    // Elements are read from the copy, which still holds the original's references
                    // after the shallow clone, and each is overwritten with its deep copy.
                    copyArray.ForEach((array, indices) => array.SetValue(CopyObject(copyArray.GetValue(indices), visited), indices));
                }
                return copy;
            }
            // The walk climbs the base types because DeclaredOnly returns only the fields declared
            // on t itself, leaving out private fields of base classes.
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Primitive and enum fields already hold their own values after
                    // MemberwiseClone, so they are skipped.
                    if (field.FieldType.IsPrimitive || field.FieldType.IsEnum)
                        continue;
                    field.SetValue(copy, CopyObject(field.GetValue(original), visited));
                }
            }
            return copy;
        }

        private static object CloneShallow(object original)
        {
            // MemberwiseClone is protected, so it is reached through reflection.
            MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);
            return memberwiseClone.Invoke(original, null);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            /// <summary>
            /// Equality and hashing by identity keep two distinct objects apart even when their
            /// type overrides Equals and GetHashCode to call them equal.
            /// </summary>
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
