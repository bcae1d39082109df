/*
 * Turns object arrays into UTF-8 JSON and back while keeping each element's concrete runtime type.
 * Wrap pairs every element with its assembly-qualified type name. A primitive-like value is stored
 * as one JSON element, and any other object as a map from its public property and field names to
 * JSON elements. ToObject resolves the type name, then either deserializes the stored value or
 * creates an instance and fills its writable members from the map. Null elements keep their
 * position and come back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace NORDATIX
{
    public static class PolymorphicObjectArraySerializer
    {
        /// <summary>
        /// The camel-case policy renames only the wrapper's own properties. Dictionary keys in
        /// Properties keep the members' original names, which ToObject's lookup by member.Name
        /// depends on.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        public static byte[] Serialize(object[] args)
        {
            // A null array is written as JSON null, which Deserialize reads back as an empty
            // array.
            return JsonSerializer.SerializeToUtf8Bytes(args?.Select(TypedObjectWrapper.Wrap).ToList(), JsonOptions);
        }

        public static object[] Deserialize(byte[] data)
        {
            if (data is null || data.Length == 0)
                return Array.Empty<object>();

            var wrappers = JsonSerializer.Deserialize<List<TypedObjectWrapper>>(data, JsonOptions);
            return wrappers?.Select(w => w.ToObject()).ToArray() ?? Array.Empty<object>();
        }
    }

    public class TypedObjectWrapper
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        public string TypeName { get; set; }
        public JsonElement? Primitive { get; set; }
        public Dictionary<string, JsonElement> Properties { get; set; }

        public static TypedObjectWrapper Wrap(object obj)
        {
			// A null element still takes a slot, with no type name, so ToObject returns null there
			// and array positions line up.
			if (obj is null)
				return new TypedObjectWrapper { TypeName = null };

			var type = obj.GetType();
            var wrapper = new TypedObjectWrapper
            {
                TypeName = type.AssemblyQualifiedName
            };

            if (IsPrimitiveLike(type))
            {
                // Primitive-like values are serialized whole, using default options rather than
                // JsonOptions.
                wrapper.Primitive = JsonSerializer.SerializeToElement(obj, type);
            }
            else
            {
                wrapper.Properties = new Dictionary<string, JsonElement>();

                // Only readable public properties and public fields are kept. Each value is
                // written with its runtime type but without a type name, so ToObject rebuilds
                // nested values as the member's declared type.
                foreach (var member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (member is PropertyInfo prop && prop.CanRead)
                    {
                        var val = prop.GetValue(obj);
                        wrapper.Properties[prop.Name] = JsonSerializer.SerializeToElement(val, JsonOptions);
                    }
                    else if (member is FieldInfo field)
                    {
                        var val = field.GetValue(obj);
                        wrapper.Properties[field.Name] = JsonSerializer.SerializeToElement(val, JsonOptions);
                    }
                }
            }

            return wrapper;
        }

        public object ToObject()
        {
            if (TypeName == null) return null;
            // A type name that does not resolve returns null rather than throwing.
            var type = Type.GetType(TypeName);
            if (type == null) return null;

            if (Primitive != null)
                return JsonSerializer.Deserialize(Primitive.Value.GetRawText(), type, JsonOptions);

            // Needs a public parameterless constructor. Get-only properties, readonly fields and
            // members missing from Properties keep whatever that constructor set.
            var instance = Activator.CreateInstance(type);
            foreach (var member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                if (Properties.TryGetValue(member.Name, out var element))
                {
                    if (member is PropertyInfo prop && prop.CanWrite)
                    {
                        var value = JsonSerializer.Deserialize(element.GetRawText(), prop.PropertyType, JsonOptions);
                        prop.SetValue(instance, value);
                    }
                    else if (member is FieldInfo field && !field.IsInitOnly)
                    {
                        var value = JsonSerializer.Deserialize(element.GetRawText(), field.FieldType, JsonOptions);
                        field.SetValue(instance, value);
                    }
                }
            }
            return instance;
        }

        private static bool IsPrimitiveLike(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }
    }
}
