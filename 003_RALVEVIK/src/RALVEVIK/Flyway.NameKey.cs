namespace RALVEVIK
{
    public partial class Flyway
    {
        /// <summary>
        /// The flyway names as constants, for switch labels
        /// </summary>
        public static class NAMEKEY
        {
            /// <summary>
            /// These mirror the Name_ constants so that switch case labels can use compile-time
            /// strings, which Flyway.Name cannot provide.
            /// </summary>
            public const string S3A = Name_S3A;
            public const string S3AN_X = Name_S3AN_X;
            public const string S3AN_Y = Name_S3AN_Y;
            public const string S4A = Name_S4A;
            public const string S4AN_X = Name_S4AN_X;
            public const string S4AN_Y = Name_S4AN_Y;
        }
    }
}
