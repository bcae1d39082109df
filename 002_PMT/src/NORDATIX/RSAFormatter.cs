using System;
using System.Security.Cryptography;

namespace NORDATIX
{
    class RSAFormatter
    {
        #region Helper Functions
        public static string ExportPrivateKey(RSAParameters rsaParams)
        {
            try
            {
                // The raw data composition:
                // Modulus: the key's size in bytes (128 bytes for 1024 bits), common to [Private Key].Modulus, and [Public Key].Modulus
                // Exponent: 3 bytes - an int value. Always 0x10001 by convention. Common to both Private and Public Keys
                // D: as many bytes as the Modulus, the private exponent
                // P, Q, DP, DQ, InverseQ all half as many bytes
                int size = rsaParams.Modulus.Length, half = size / 2;
                byte[] keyData = new byte[size + 3 + size + half * 5];

                Array.Copy(rsaParams.Modulus, 0, keyData, 0, size);
                Array.Copy(rsaParams.Exponent, 0, keyData, size, 3);
                Array.Copy(rsaParams.D, 0, keyData, size + 3, size);
                Array.Copy(rsaParams.P, 0, keyData, 2 * size + 3, half);
                Array.Copy(rsaParams.Q, 0, keyData, 2 * size + 3 + half, half);
                Array.Copy(rsaParams.DP, 0, keyData, 2 * size + 3 + half * 2, half);
                Array.Copy(rsaParams.DQ, 0, keyData, 2 * size + 3 + half * 3, half);
                Array.Copy(rsaParams.InverseQ, 0, keyData, 2 * size + 3 + half * 4, half);

                return Convert.ToBase64String(keyData);
            }
            catch
            {
                return ("");
            }
        }

        public static string ExportPublicKey(RSAParameters rsaParams)
        {
            try
            {
                // The raw data composition:
                // Modulus: the key's size in bytes (128 bytes for 1024 bits), common to [Private Key].Modulus, and [Public Key].Modulus
                // Exponent: 3 bytes - an int value. Always 0x10001 by convention. Common to both Private and Public Keys
                int size = rsaParams.Modulus.Length;
                byte[] keyData = new byte[size + 3];

                Array.Copy(rsaParams.Modulus, 0, keyData, 0, size);
                Array.Copy(rsaParams.Exponent, 0, keyData, size, 3);

                return Convert.ToBase64String(keyData);
            }
            catch
            {
                return ("");
            }
        }

        public static System.Security.Cryptography.RSAParameters ImportPrivateKey(string keyString)
        {
            
            try
            {
                byte[] keyData = Convert.FromBase64String(keyString);

                RSAParameters rsaParams = new RSAParameters();
                // The raw data composition:
                // Modulus: the key's size in bytes (128 bytes for 1024 bits), common to [Private Key].Modulus, and [Public Key].Modulus
                // Exponent: 3 bytes - an int value. Always 0x10001 by convention. Common to both Private and Public Keys
                // D: as many bytes as the Modulus, the private exponent
                // P, Q, DP, DQ, InverseQ all half as many bytes
                int size = (keyData.Length - 3) * 2 / 9, half = size / 2;
                rsaParams.Modulus = new byte[size];
                rsaParams.Exponent = new byte[3];
                rsaParams.D = new byte[size];
                rsaParams.P = new byte[half];
                rsaParams.Q = new byte[half];
                rsaParams.DP = new byte[half];
                rsaParams.DQ = new byte[half];
                rsaParams.InverseQ = new byte[half];

                Array.Copy(keyData, 0, rsaParams.Modulus, 0, size);
                Array.Copy(keyData, size, rsaParams.Exponent, 0, 3);
                Array.Copy(keyData, size + 3, rsaParams.D, 0, size);
                Array.Copy(keyData, 2 * size + 3, rsaParams.P, 0, half);
                Array.Copy(keyData, 2 * size + 3 + half, rsaParams.Q, 0, half);
                Array.Copy(keyData, 2 * size + 3 + half * 2, rsaParams.DP, 0, half);
                Array.Copy(keyData, 2 * size + 3 + half * 3, rsaParams.DQ, 0, half);
                Array.Copy(keyData, 2 * size + 3 + half * 4, rsaParams.InverseQ, 0, half);

                return rsaParams;
            }
            catch
            {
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
                // Modulus: the key's size in bytes (128 bytes for 1024 bits), common to [Private Key].Modulus, and [Public Key].Modulus
                // Exponent: 3 bytes - an int value. Always 0x10001 by convention. Common to both Private and Public Keys
                int size = keyData.Length - 3;
                rsaParams.Modulus = new byte[size];
                rsaParams.Exponent = new byte[3];

                Array.Copy(keyData, 0, rsaParams.Modulus, 0, size);
                Array.Copy(keyData, size, rsaParams.Exponent, 0, 3);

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
