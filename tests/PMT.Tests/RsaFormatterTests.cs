/*
 * Round-trips RSA keys through RSAFormatter's string export and import, and confirms the imported
 * keys still sign and verify with SHA256. It also pins the decoded length of a 1024-bit private
 * key export.
 */
using System.Security.Cryptography;
using System.Text;
using NORDATIX;
using Xunit;

namespace PMT.Tests
{
    public class RsaFormatterTests
    {
        [Fact]
        public void KeyOf2048BitsExportedAndImportedBackSignsAndVerifies()
        {
            using (var small = new RSACryptoServiceProvider(1024))
                Assert.Equal(579, System.Convert.FromBase64String(RSAFormatter.ExportPrivateKey(small.ExportParameters(true))).Length);
            using (var rsa = new RSACryptoServiceProvider(2048))
            using (var signer = new RSACryptoServiceProvider())
            using (var verifier = new RSACryptoServiceProvider())
            {
                string privateKey = RSAFormatter.ExportPrivateKey(rsa.ExportParameters(true));
                signer.ImportParameters(RSAFormatter.ImportPrivateKey(privateKey));
                verifier.ImportParameters(RSAFormatter.ImportPublicKey(RSAFormatter.ExportPublicKey(rsa.ExportParameters(false))));
                byte[] data = Encoding.ASCII.GetBytes("PMT");
                // The imported private key's signature must verify with the imported public key
                // and with the original key, so neither round trip altered the key.
                Assert.True(verifier.VerifyData(data, "SHA256", signer.SignData(data, "SHA256")));
                Assert.True(rsa.VerifyData(data, "SHA256", signer.SignData(data, "SHA256")));
                // The imported public key keeps the full 2048-bit size.
                Assert.Equal(2048, verifier.KeySize);
            }
        }
    }
}
