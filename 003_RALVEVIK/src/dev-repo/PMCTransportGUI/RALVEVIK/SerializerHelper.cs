using System;
using System.IO;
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
            // 10 is only the starting capacity; the stream grows as needed. The whole object graph
            // must be serializable.
            using (MemoryStream stream = new MemoryStream(10))
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // Rewind to the start. Otherwise Deserialize starts at the end of the written
                // data.
                stream.Seek(0, SeekOrigin.Begin);
                return formatter.Deserialize(stream);
            }
        }

        public static bool WriteToFile(object source, string filePath)
        {
            try
            {
                // File.Create overwrites an existing file. A failure is logged to the console and
                // reported as false, not thrown.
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

        /// <summary>
        /// Returns null on any failure, so callers must check for null before casting the result.
        /// </summary>
        public static object ReadFromFile(string filePath)
        {
            try
            {
                using (Stream stream = File.OpenRead(filePath))
                {
                    var formatter = new BinaryFormatter();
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

    }
}
