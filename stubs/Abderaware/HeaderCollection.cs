// Stand-in for Abderaware.Net.Mime (outside MIME library): the header fields of a part, in order.
using System;
using System.Collections.Generic;

namespace Abderaware.Net.Mime
{
    public class HeaderCollection : List<Header>
    {
        /// <summary>
        /// The first field of that name (case-insensitive); setting replaces it or appends.
        /// </summary>
        public Header this[string name]
        {
            get { return Find(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase)); }
            set
            {
                int i = FindIndex(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
                if (i == -1)
                    Add(value);
                else
                    this[i] = value;
            }
        }
    }
}
