using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Evvovik.Cryptography
{
    internal class RSACrypt
    {
        private static readonly uint[] aiCSPPublic = new uint[]
        {
            /* RSA public key blob placeholder */
        };

        private static readonly uint[] aiCSPPublicPrivate = new uint[]
        {
            /* RSA key pair blob placeholder */
        };

        private RSACryptoServiceProvider _cryptProvRSA;

        /// <summary>
        /// Imports the hardcoded RSA key pair
        /// </summary>
        public RSACrypt()
        {
            using (var memStream = new MemoryStream())
            using (var writer = new BinaryWriter(memStream))
            {
                _cryptProvRSA = new RSACryptoServiceProvider();
                foreach (var i in aiCSPPublicPrivate)
                {
                    writer.Write(BitConverter.GetBytes(i));
                }
                writer.Flush();
                _cryptProvRSA.ImportCspBlob(memStream.ToArray());

            }
        }

        ~RSACrypt()
        {
            _cryptProvRSA.Dispose();
        }

        public byte[] Encrypt(string text)
        {
            byte[] encryptedData = null;
            try
            {
                var unicAnsi = new UnicodeEncoding();
                byte[] data = unicAnsi.GetBytes(text);
                encryptedData = _cryptProvRSA.Encrypt(data, false);
            }
            catch (Exception)
            {
            }

            return encryptedData;
        }

        public string Decrypt(byte[] encryptedData)
        {
            string text = null;
            try
            {
                var unicAnsi = new UnicodeEncoding();
                byte[] decryptedData = _cryptProvRSA.Decrypt(encryptedData, false);
                text = unicAnsi.GetString(decryptedData);
            }
            catch (CryptographicException)
            {
            }
            catch (Exception)
            {
            }
            return text;
        }
    }
}
