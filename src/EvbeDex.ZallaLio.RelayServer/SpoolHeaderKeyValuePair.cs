/*
 * Holds one header entry as a name and value, built directly or parsed from a "name=value" string,
 * and written back in that same form by ToString.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.RelayServer
{
    public class SpoolHeaderKeyValuePair
    {
        public string name = "";
        public string val = "";

        public SpoolHeaderKeyValuePair(string name, string val)
        {
            this.name = name;
            this.val = val;
        }

        public SpoolHeaderKeyValuePair(string keyValStr)
        {
            // Splits at the first '=', so "a = b=c" yields name "a" and val "b=c". Input without
            // '=' leaves both fields as empty strings.
            int splitIdx = keyValStr.IndexOf("=");

            if (splitIdx == -1)
                return;

            name = keyValStr.Substring(0, splitIdx).Trim();
            val = keyValStr.Substring(splitIdx+1).Trim();
        }

        public override string ToString()
        {
            return String.Format("{0}={1}", name, val);
        }
    }
}
