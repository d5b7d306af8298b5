/*
 * Static helpers for the sync code. Decrypt turns Base64 text back into a string using DES keyed
 * from a password, and PassThrough runs the bytes through the cipher in memory. The two
 * UpdateCategories overloads merge incoming category names into the owner's stored list and write
 * it back only when something new was added.
 */
using EvbeDex.Common;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace RenbeRix.HelperClasses.Syncing
{
    public static class SyncMisc
    {
        /// <summary>
        /// The key comes from PasswordDeriveBytes.CryptDeriveKey with an MD5 hash over the
        /// password. ECB mode needs no IV, and PKCS7 padding is removed from the last block. Text
        /// that is not Base64 throws FormatException, and a wrong password typically fails the
        /// padding check with a CryptographicException.
        /// </summary>
        public static string Decrypt(string text, string password)
        {
            byte[] cipherTextBytes = Convert.FromBase64String(text);
            byte[] salt = new byte[8];
            DESCryptoServiceProvider encryptor = new DESCryptoServiceProvider();
            encryptor.Padding = PaddingMode.PKCS7;
            encryptor.Mode = CipherMode.ECB;
            var pwDecrypt = new PasswordDeriveBytes(password, salt);
            byte[] key = pwDecrypt.CryptDeriveKey("DES", "MD5", 0, salt);
            encryptor.Key = key;
            ICryptoTransform decryptorTransform = encryptor.CreateDecryptor();
            return UTF8Encoding.UTF8.GetString(PassThrough(cipherTextBytes, decryptorTransform));
        }
        /// <summary>
        /// Writes the whole buffer through the transform into a memory stream and copies the full
        /// output into a new array.
        /// </summary>
        private static byte[] PassThrough(byte[] buf, ICryptoTransform transformation)
        {
            // Make a memory stream to save results in.
            using (MemoryStream memoryStreamWrite = new MemoryStream())
            {
                // Make an encryotor/decryptor stream that wraps the memory stream.
                using (CryptoStream cryptoStreamWrite = new CryptoStream(memoryStreamWrite, transformation, CryptoStreamMode.Write))
                {
                    // Write the encrypted/decrypted bytes.
                    cryptoStreamWrite.Write(buf, 0, buf.Length);

                    // Finish the crypto stream and get rest of encrypted/decrypted bytes.
                    cryptoStreamWrite.FlushFinalBlock();
                    // Rewinds after the final block is flushed, so Read copies the complete output
                    // starting from position zero.
                    memoryStreamWrite.Seek(0, SeekOrigin.Begin);
                    byte[] result = new byte[memoryStreamWrite.Length];
                    memoryStreamWrite.Read(result, 0, (int)memoryStreamWrite.Length);
                    cryptoStreamWrite.Close();
                    memoryStreamWrite.Close();
                    return result;
                }
            }
        }

        /// <summary>
        /// The merge ignores case. Stored names are trimmed into a set, and blank or
        /// already-present inputs are skipped. SetUsersCategories runs only if at least one name
        /// was added, so repeating the same input makes no remote write.
        /// </summary>
        public static void UpdateCategories(UserData owner, string[] categories)
        {
            HashSet<string> ownerCats = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var temp = RemoteWrapper.GetUsersCategories(owner, owner.EmailAddress);
            foreach (var c in temp)
                ownerCats.Add(c.Trim());
            bool update = false;
            foreach (var c in categories)
            {
                var cat = c.Trim();
                if (cat.Length < 1)
                    continue;
                if (!ownerCats.Contains(cat))
                {
                    update = true;
                    ownerCats.Add(cat);
                }
            }
            if (update)
                RemoteWrapper.SetUsersCategories(owner, owner.EmailAddress, ownerCats.ToArray());
        }
        /// <summary>
        /// Same merge for a single string split on commas and semicolons. With "Work" stored and
        /// input "work; Home ,,", "work" matches ignoring case, the empty pieces are skipped, and
        /// only "Home" is added before the write.
        /// </summary>
        public static void UpdateCategories(UserData owner, string categories)
        {
            HashSet<string> ownerCats = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var temp = RemoteWrapper.GetUsersCategories(owner, owner.EmailAddress);
            foreach (var c in temp)
                ownerCats.Add(c.Trim());
            bool update = false;
            foreach (var c in categories.Split(',', ';'))
            {
                var cat = c.Trim();
                if (cat.Length < 1)
                    continue;
                if (!ownerCats.Contains(cat))
                {
                    update = true;
                    ownerCats.Add(cat);
                }
            }
            if (update)
                RemoteWrapper.SetUsersCategories(owner, owner.EmailAddress, ownerCats.ToArray());
        }
    }
}
