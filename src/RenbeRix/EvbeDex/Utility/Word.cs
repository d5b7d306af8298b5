/*
 * Holds a string with its encoding subtype and either a .NET Encoding or, when .NET does not know
 * the name, a Charset from TextConverter. Parse builds one from text shaped like
 * =?name?subtype?text?=.
 */
using System;
using System.Text;

namespace EvbeDex.Utility
{
    /// <summary>
    /// Word class defines completely a string and it's encoding to the rest of the code
    /// </summary>
    public class Word
    {
        /// <summary>
        /// Each constructor sets only one of Charset and Encoding, and the other keeps its default
        /// value.
        /// </summary>
        public Charset Charset;
        public Encoding Encoding;
        public EncodingSubtype SubType;
        public string Text;

        public Word()
        {
        }

        public Word(Encoding encoding, EncodingSubtype subType, string text)
        {
            Encoding = encoding;
            SubType = subType;
            Text = text;
        }

        public Word(Charset charset, EncodingSubtype subType, string text)
        {
            this.Charset = charset;
            SubType = subType;
            Text = text;
        }

        /// <summary>
        /// Splitting on '?' must give exactly five pieces, with '=' first and last: =?x?B?abc?=
        /// gives '=', 'x', 'B', 'abc', '='. Text containing '?' gives more pieces and is rejected.
        /// The name is first tried with Encoding.GetEncoding, and TextConverter.GetCharset is used
        /// only when that throws. The subtype is parsed before the charset check.
        /// </summary>
        public static Word Parse(string text)
        {
            string[] arr = text.Split('?');
            if (arr.Length != 5)
                throw new Exception("Invalid word: " + text);

            if (arr[0] != "=" || arr[4] != "=")
                throw new Exception("Invalid word: " + text);

            Encoding enc = null;
            Charset charset = Charset.None;
            try
            {
                enc = Encoding.GetEncoding(arr[1]);
            }
            catch
            {
                charset = TextConverter.GetCharset(arr[1]);
            }
            
            EncodingSubtype subType = TextConverter.ParseEncodingSubType(arr[2]);
            if (enc != null)
                return new Word(enc, subType, arr[3]);

            if (charset == Charset.None)
                throw new Exception("Unknown charset: " + arr[1]);

            return new Word(charset, subType, arr[3]);
        }
    }
}
