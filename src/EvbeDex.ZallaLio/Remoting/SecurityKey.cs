/*
 * Represents one remote access credential: a random key string, its Base64 form used as the
 * external token, a random session string, and an expiry 20 minutes ahead. The parameterless
 * constructor makes a fresh key. The string constructor rebuilds one from a token by
 * Base64-decoding it. Hashing goes through the encoded form, so a key object and its token string
 * hash alike.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using System.Text;

namespace EvbeDex.ZallaLio.Remoting
{
    public class SecurityKey
    {

        private string key = "";
        private string encryptedKey = "";
        private string sessionStr = "";
        /// <summary>
        /// Set at construction and moved forward each time TimedOut reports the key as still valid.
        /// </summary>
        private DateTime timeOut = DateTime.Now.AddMinutes(20);

        public string Key
        {
            get
            {
                return key;
            }
        }

        public string SessionStr
        {
            get
            {
                return sessionStr;
            }
        }

        public string EncryptedKey
        {
            get
            {
                // Encoded only when empty. Both constructors normally fill it already.
                if (encryptedKey.Length == 0)
                {
                    encryptedKey = this.Encrypt(key);
                }
                return encryptedKey;
            }
        }

        public DateTime TimeOut
        {
            get
            {
                return timeOut;
            }
        }

        public bool TimedOut
        {
            get
            {
                if (timeOut < DateTime.Now)
                    return true;

                // Reading this property has a side effect: an unexpired key gets 20 more minutes.
                timeOut = DateTime.Now.AddMinutes(20);
                return false;
            }
        }


        public SecurityKey()
        {
            byte[] ba = new byte[20];
            RandomNumberGenerator rnd = RandomNumberGenerator.Create();

            rnd.GetBytes(ba);
            key = "";
            // Zero bytes are skipped, so the key holds 0 to 20 characters, each with a value from
            // 1 to 255.
            for (int i = 0; i < 20; i++)
            {
                if (ba[i] != 0)
                    key += (char)ba[i];
            }

            encryptedKey = this.Encrypt(key);

            rnd.GetBytes(ba);
            sessionStr = "";
            for (int i = 0; i < 20; i++)
            {
                if (ba[i] != 0)
                    sessionStr += (char)ba[i];
            }
        }
        /// <summary>
        /// A key rebuilt from a token has an empty session string and a fresh 20-minute expiry.
        /// </summary>
        public SecurityKey(string encryptedKey)
        {
            this.encryptedKey = encryptedKey;
            this.key = this.Decrypt(encryptedKey);
        }


        /// <summary>
        /// Equals SecurityKey.GetHashCode(token) for the same encoded string, which is what lets
        /// RemoteSecurity find a key by its token.
        /// </summary>
        public override int GetHashCode()
        {
            return this.EncryptedKey.GetHashCode();
        }

        private string Decrypt(string encryptStr)
        {
            string str = "";
            foreach (byte b in Convert.FromBase64String(encryptStr))
                str += (char)b;
            return str;
        }
        /// <summary>
        /// Each char is cast to a byte, then Base64-encoded. Chars with values 1, 2 and 3 become
        /// "AQID", and Decrypt reverses this because every char here came from a single byte.
        /// </summary>
        private string Encrypt(string str)
        {
            char[] chars = str.ToCharArray();
            byte[] bytes = new byte[chars.Length];

            for (int i = 0; i < chars.Length; i++)
                bytes[i] = (byte)chars[i];

            return Convert.ToBase64String(bytes);
        }

        public static int GetHashCode(string encryptedKey)
        {
            return encryptedKey.GetHashCode();
        }

    }
}
