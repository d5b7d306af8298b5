using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace EvbeDex.Common
{
    /// <summary>
    /// Symmetric encryption of text with a text key, saved as base64.
    /// </summary>
    public static class CryptographyHelper
    {
        public enum EncryptionAlgorithm
        {
            Blowfish = 0
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of <paramref name="text"/> with the UTF-8 bytes of
        /// <paramref name="key"/> (Blowfish, ECB, PKCS7 padding) and returns base64.
        /// </summary>
        public static string EncodeToBase64(EncryptionAlgorithm algorithm, string key, string text)
        {
            return Convert.ToBase64String(Run(true, key, Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// Reverses <see cref="EncodeToBase64"/>.
        /// </summary>
        public static string DecodeFromBase64(EncryptionAlgorithm algorithm, string key, string base64)
        {
            return Encoding.UTF8.GetString(Run(false, key, Convert.FromBase64String(base64)));
        }

        private static byte[] Run(bool encrypt, string key, byte[] input)
        {
            IBufferedCipher cipher = new PaddedBufferedBlockCipher(new BlowfishEngine(), new Pkcs7Padding());
            cipher.Init(encrypt, new KeyParameter(Encoding.UTF8.GetBytes(key)));
            return cipher.DoFinal(input);
        }
    }
}
