using System;
using System.Collections.Generic;

namespace RenbeRix.HelperClasses.Syncing
{
    /// <summary>
    /// The code pages of one WBXML vocabulary: codePageMap by page number, wordMap giving the
    /// number a page is switched to with.
    /// </summary>
    public class WbXmlTokenProvider
    {
        public readonly Dictionary<int, CodePage> codePageMap = new Dictionary<int, CodePage>();
        public readonly Dictionary<CodePage, byte> wordMap = new Dictionary<CodePage, byte>();

        public WbXmlTokenProvider(params CodePage[] pages)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                codePageMap[i] = pages[i];
                wordMap[pages[i]] = (byte)i;
            }
        }
    }
}
