using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace EvbeDex.Common
{
    /// <summary>
    /// Symmetric encryption of text with a text key, saved as base64; an instance encrypts bytes
    /// with a key drawn from a seeded Random (the web's login to the service).
    /// </summary>
    public class CryptographyHelper
    {
        public enum Method
        {
            ModifiedBlock = 0
        }

        private byte[] key;
        private byte[] iv;

        public CryptographyHelper(Method method)
        {
        }

        /// <summary>
        /// Draws the Rijndael key (32 bytes) then the IV (16 bytes) from the generator, so both
        /// sides seeded alike (new Random(key.GetHashCode())) hold the same key.
        /// </summary>
        public void SetKey(ref Random rnd)
        {
            key = new byte[32];
            iv = new byte[16];
            rnd.NextBytes(key);
            rnd.NextBytes(iv);
        }

        public CryptographyHelper()
        {
        }

        /// <summary>
        /// A text key (exported calendar and contact passwords): the Rijndael key is the SHA-256 of
        /// its UTF-8 bytes, the IV the given one or else the MD5 of those bytes.
        /// </summary>
        public void SetKey(string textKey, byte[] initVector = null)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(textKey);
            using (SHA256 sha = SHA256.Create())
                key = sha.ComputeHash(bytes);
            if (initVector != null)
                iv = initVector;
            else
                using (MD5 md5 = MD5.Create())
                    iv = md5.ComputeHash(bytes);
        }

        public string EncodeToBase64(string text)
        {
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(text)));
        }

        public string DecodeFromBase64(string base64)
        {
            return Encoding.UTF8.GetString(Decode(Convert.FromBase64String(base64)));
        }

        public byte[] Encode(byte[] data)
        {
            using (RijndaelManaged rijndael = new RijndaelManaged())
            using (ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv))
                return encryptor.TransformFinalBlock(data, 0, data.Length);
        }

        public byte[] Decode(byte[] data)
        {
            using (RijndaelManaged rijndael = new RijndaelManaged())
            using (ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv))
                return decryptor.TransformFinalBlock(data, 0, data.Length);
        }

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

        /// <summary>
        /// The form the web interface's login cookie uses: the algorithm by number and a numeric
        /// key (its decimal digits are the key).
        /// </summary>
        public static string EncodeToBase64(long algorithm, long key, string text)
        {
            return EncodeToBase64((EncryptionAlgorithm)algorithm, key.ToString(System.Globalization.CultureInfo.InvariantCulture), text);
        }

        /// <summary>
        /// Reverses <see cref="EncodeToBase64(long, long, string)"/>.
        /// </summary>
        public static string DecodeFromBase64(long algorithm, long key, string base64)
        {
            return DecodeFromBase64((EncryptionAlgorithm)algorithm, key.ToString(System.Globalization.CultureInfo.InvariantCulture), base64);
        }

        private static byte[] Run(bool encrypt, string key, byte[] input)
        {
            IBufferedCipher cipher = new PaddedBufferedBlockCipher(new BlowfishEngine(), new Pkcs7Padding());
            cipher.Init(encrypt, new KeyParameter(Encoding.UTF8.GetBytes(key)));
            return cipher.DoFinal(input);
        }
    }
}
