using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace RALVEVIK
{
    /// <summary>
    /// This class contains static methods to perform serialization into Byte array.
    /// </summary>
    public static class SerializerHelper
    {
        /// <summary>
        /// This method performs deep copy of any object by performing serialization and de-serialization using
        /// BinaryFormatter into MemoryStream object.
        /// </summary>
        /// <param name="source"> Memory allocated source object that is to be copied.</param>
        public static object BinaryCopy(object source)
        {
            using (MemoryStream stream = new MemoryStream(10))
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return formatter.Deserialize(stream);
            }
        }

        public static bool WriteToFile(object source, string filePath)
        {
            try
            {
                using (Stream stream = File.Create(filePath))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, source);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("Failed to save to file");
                return false;
            }
        }

        public static object ReadFromFile(string filePath)
        {
            try
            {
                using (Stream stream = File.OpenRead(filePath))
                {
                    var formatter = new BinaryFormatter { Binder = new SavedDataBinder() };
                    return formatter.Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine("Could not load file");
                return null;
            }
        }

        /// <summary>
        /// Lets a saved file hold data only: primitives, strings, enums, arrays and generic collections of them, and the types
        /// of this library and of PMCLIB. Any other type in the file stops the read.
        /// </summary>
        private sealed class SavedDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, true);
                if (!IsSavedData(type))
                    throw new SerializationException("A saved file may not hold " + typeName);
                return type;
            }

            private static bool IsSavedData(Type type)
            {
                if (type.IsArray)
                    return IsSavedData(type.GetElementType());
                if (type.IsGenericType)
                    return type.Namespace == "System.Collections.Generic" && type.GetGenericArguments().All(IsSavedData);
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                    || type.Assembly == typeof(SerializerHelper).Assembly || type.Assembly == typeof(PMCLIB.PMCRTN).Assembly;
            }
        }

    }
}
