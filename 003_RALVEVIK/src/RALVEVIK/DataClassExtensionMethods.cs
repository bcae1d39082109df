namespace RALVEVIK
{
    public static class DataClassExtensionMethods
    {
        /// <summary>
        /// Deep clone of a [Serializable] object through serialization
        /// </summary>
        public static T CloneObjectSerializable<T>(this T source)
        {
            if (source == null)
                return default(T);
            return (T)SerializerHelper.BinaryCopy(source);
        }
    }
}
