using System;
using System.Security.Cryptography;

namespace EvbeDex.Common.Utilities
{
    /// <summary>
    /// Salted PBKDF2 (HMAC-SHA1) password hashes, stored as "iterations:salt:hash" with the salt
    /// and hash in base64.
    /// </summary>
    public static class PasswordHash
    {
        private const int SaltBytes = 24;
        private const int HashBytes = 24;
        private const int Iterations = 1000;

        /// <summary>
        /// A new hash of the password with a fresh random salt.
        /// </summary>
        public static string CreateHash(string password)
        {
            byte[] salt = new byte[SaltBytes];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(salt);
            byte[] hash = Pbkdf2(password, salt, Iterations, HashBytes);
            return Iterations + ":" + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
        }

        /// <summary>
        /// True when the password gives the stored hash; a stored value not in the hash format
        /// never matches.
        /// </summary>
        public static bool ValidatePassword(string password, string correctHash)
        {
            if (password == null || string.IsNullOrEmpty(correctHash))
                return false;
            string[] parts = correctHash.Split(':');
            int iterations;
            if (parts.Length != 3 || !int.TryParse(parts[0], out iterations) || iterations <= 0)
                return false;
            byte[] salt, hash;
            try
            {
                salt = Convert.FromBase64String(parts[1]);
                hash = Convert.FromBase64String(parts[2]);
            }
            catch (FormatException)
            {
                return false;
            }
            if (hash.Length == 0)
                return false;
            byte[] test = Pbkdf2(password, salt, iterations, hash.Length);
            // Compared in a time that does not depend on where the first difference is.
            uint diff = (uint)hash.Length ^ (uint)test.Length;
            for (int i = 0; i < hash.Length && i < test.Length; i++)
                diff |= (uint)(hash[i] ^ test[i]);
            return diff == 0;
        }

        private static byte[] Pbkdf2(string password, byte[] salt, int iterations, int outputBytes)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations))
                return pbkdf2.GetBytes(outputBytes);
        }
    }
}
