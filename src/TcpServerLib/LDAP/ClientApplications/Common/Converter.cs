/*
 * Wraps each given string in a Utf8String from the BER namespace, so callers can pass plain
 * strings where an array of Utf8String values is needed.
 */
using System;
using System.Collections;
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP.ClientApplications.Common
{
    /// <summary>
    /// Converter
    /// </summary>
    class Converter
    {        
        /// <summary>
        /// Constructor
        /// </summary>
        private Converter() { }
        
        /// <summary>
        /// ToUtf8String
        /// </summary>
        /// <param name="strings"></param>
        /// <returns></returns>
        public static Utf8String [] ToUtf8String(params string [] strings)
        {
            ArrayList list = new ArrayList();
            foreach(string s in strings)
            {
                list.Add(new Utf8String(s));
            }
            // Input order is kept, and an empty call gives an empty array; the typed ToArray lets
            // the as-cast succeed instead of yielding null.
            return list.ToArray(typeof(Utf8String)) as Utf8String [];
        }
    }
}
