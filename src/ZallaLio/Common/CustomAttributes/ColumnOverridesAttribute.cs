using System;
using System.Collections.Generic;

namespace ZallaLio.Common.CustomAttributes
{
    /// <summary>
    /// Captions of a report console query's columns, given as pairs: column name, caption.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ColumnOverridesAttribute : Attribute
    {
        public Dictionary<string, string> Captions { get; private set; }

        public ColumnOverridesAttribute(params string[] columnAndCaption)
        {
            Captions = new Dictionary<string, string>();
            for (int i = 0; i + 1 < columnAndCaption.Length; i += 2)
                Captions[columnAndCaption[i]] = columnAndCaption[i + 1];
        }
    }
}
