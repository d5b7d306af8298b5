/*
 * Turns a string into a URL-encoded Base64 token and back with a CryptographyHelper keyed from a
 * System.Random seeded by an integer. Both methods build the helper the same way from the key, so
 * Decode needs the key Encode used.
 */
using System;
using EvbeDex.ZallaLio.Utilities;
using System.Web;

namespace RenbeRix
{
	/// <summary>
	/// Summary description for Crypto.
	/// </summary>
	public class Crypto
	{
        /// <summary>
        /// The Base64 output is URL-encoded so characters such as '+' and '/' survive a query
        /// string; Decode URL-decodes before Base64-decoding, reversing this order.
        /// </summary>
        public static string  Encode(int key, string val)
        {    
            CryptographyHelper encyption = new CryptographyHelper(0);
            System.Random randomize = new Random(key);
            encyption.SetKey(ref randomize);
            string strEncoded = encyption.EncodeToBase64(val);
            return HttpUtility.UrlEncode(strEncoded);
        }

        public static string Decode(int key, string val)
        {
            CryptographyHelper encyption = new CryptographyHelper(0);
            System.Random randomize = new Random(key);
            encyption.SetKey(ref randomize);
            string decodeforbase64 = HttpUtility.UrlDecode(val);
            return encyption.DecodeFromBase64(decodeforbase64);
        }
	}
}
