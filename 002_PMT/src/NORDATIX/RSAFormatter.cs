using System;
using System.Security.Cryptography;

namespace NORDATIX
{
    class RSAFormatter
    {
        #region Helper Functions
        /// <summary>
        /// Serializes a 1024-bit key as fixed-width fields packed back to back, with no length
        /// prefixes. Any non-empty result is 579 bytes, which is 772 Base64 characters.
        /// </summary>
        public static string ExportPrivateKey(RSAParameters rsaParams)
        {
            try
            {
                // The raw data composition:
                // Modulus: 128 bytes or 1024 bits, common to [Private Key].Modulus, and [Public Key].Modulus
                // Exponent: 3 bytes - an int value. Always 0x10001 by convention. Common to both Private and Public Keys
                // D: 128 bytes, the private exponent
                // P, Q, DP, DQ, InverseQ all 64 bytes
                byte[] keyData = new byte[128 + 3 + 128 + 64 + 64 + 64 + 64 + 64];

                // Each offset is the sum of the widths before it: 131 = 128+3, 259 = 131+128, then
                // +64 per field up to 515. Every source array must hold at least the copied
                // length, or Array.Copy throws.
                Array.Copy(rsaParams.Modulus, 0, keyData, 0, 128);
                Array.Copy(rsaParams.Exponent, 0, keyData, 128, 3);
                Array.Copy(rsaParams.D, 0, keyData, 131, 128);
                Array.Copy(rsaParams.P, 0, keyData, 259, 64);
                Array.Copy(rsaParams.Q, 0, keyData, 323, 64);
                Array.Copy(rsaParams.DP, 0, keyData, 387, 64);
                Array.Copy(rsaParams.DQ, 0, keyData, 451, 64);
                Array.Copy(rsaParams.InverseQ, 0, keyData, 515, 64);

                return Convert.ToBase64String(keyData);
            }
            catch
            {
                // A null or short field lands here, so callers get an empty string rather than an
                // exception.
                return ("");
            }
        }

        /// <summary>
        /// Same layout as the private export, cut after the exponent: 131 bytes, 176 Base64
        /// characters.
        /// </summary>
        public static string ExportPublicKey(RSAParameters rsaParams)
        {
            try
            {
                // The raw data composition:
                // Modulus: 128 bytes or 1024 bits, common to [Private Key].Modulus, and [Public Key].Modulus
                // Exponent: 3 bytes - an int value. Always 0x10001 by convention. Common to both Private and Public Keys
                byte[] keyData = new byte[128 + 3];

                Array.Copy(rsaParams.Modulus, 0, keyData, 0, 128);
                Array.Copy(rsaParams.Exponent, 0, keyData, 128, 3);

                return Convert.ToBase64String(keyData);
            }
            catch
            {
                return ("");
            }
        }

        /// <summary>
        /// Reverses ExportPrivateKey, so the offsets must stay in step with it. Only the first 579
        /// bytes are read.
        /// </summary>
        public static System.Security.Cryptography.RSAParameters ImportPrivateKey(string keyString)
        {
            
            try
            {
                // Bad Base64 throws FormatException here. Input shorter than 579 bytes throws at
                // the first copy that runs past its end.
                byte[] keyData = Convert.FromBase64String(keyString);

                RSAParameters rsaParams = new RSAParameters();
                // The raw data composition:
                // Modulus: 128 bytes or 1024 bits, common to [Private Key].Modulus, and [Public Key].Modulus
                // Exponent: 3 bytes - an int value. Always 0x10001 by convention. Common to both Private and Public Keys
                // D: 128 bytes, the private exponent
                // P, Q, DP, DQ, InverseQ all 64 bytes
                rsaParams.Modulus = new byte[128];
                rsaParams.Exponent = new byte[3];
                rsaParams.D = new byte[128];
                rsaParams.P = new byte[64];
                rsaParams.Q = new byte[64];
                rsaParams.DP = new byte[64];
                rsaParams.DQ = new byte[64];
                rsaParams.InverseQ = new byte[64];

                Array.Copy(keyData, 0, rsaParams.Modulus, 0, 128);
                Array.Copy(keyData, 128, rsaParams.Exponent, 0, 3);
                Array.Copy(keyData, 131, rsaParams.D, 0, 128);
                Array.Copy(keyData, 259, rsaParams.P, 0, 64);
                Array.Copy(keyData, 323, rsaParams.Q, 0, 64);
                Array.Copy(keyData, 387, rsaParams.DP, 0, 64);
                Array.Copy(keyData, 451, rsaParams.DQ, 0, 64);
                Array.Copy(keyData, 515, rsaParams.InverseQ, 0, 64);

                return rsaParams;
            }
            catch
            {
                // On any failure every field is null, which callers can test for.
                return (new RSAParameters());
            }
        }

        public static System.Security.Cryptography.RSAParameters ImportPublicKey(string keyString)
        {
            
            try
            {
                byte[] keyData = Convert.FromBase64String(keyString);

                RSAParameters rsaParams = new RSAParameters();
                // The raw data composition:
                // Modulus: 128 bytes or 1024 bits, common to [Private Key].Modulus, and [Public Key].Modulus
                // Exponent: 3 bytes - an int value. Always 0x10001 by convention. Common to both Private and Public Keys
                rsaParams.Modulus = new byte[128];
                rsaParams.Exponent = new byte[3];

                // A full private-key string also passes here. Only its modulus and exponent are
                // taken.
                Array.Copy(keyData, 0, rsaParams.Modulus, 0, 128);
                Array.Copy(keyData, 128, rsaParams.Exponent, 0, 3);

                return rsaParams;
            }
            catch
            {
                return (new RSAParameters());
            }
        }
        #endregion
        #region Constructors
        public RSAFormatter()
        {
        }
        #endregion
    }
}
