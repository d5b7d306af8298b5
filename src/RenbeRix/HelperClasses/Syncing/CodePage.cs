using System;
using System.Collections.Generic;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// One WBXML code page: the XML namespace its tags belong to and each tag's token.
    /// </summary>
    public class CodePage
    {
        public readonly string Name;
        public readonly Dictionary<string, byte> words = new Dictionary<string, byte>();

        /// <summary>
        /// Tags in token order, the first one taking token 0x05 (the first tag token of WBXML).
        /// </summary>
        public CodePage(string name, params string[] tags)
        {
            Name = name;
            for (int i = 0; i < tags.Length; i++)
            {
                if (!string.IsNullOrEmpty(tags[i]))
                    words[tags[i]] = (byte)(0x05 + i);
            }
        }

        /// <summary>
        /// The tag of a token (without its content and attribute bits); null when the page has none.
        /// </summary>
        public string GetWord(byte token)
        {
            foreach (KeyValuePair<string, byte> word in words)
            {
                if (word.Value == token)
                    return word.Key;
            }
            return null;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
