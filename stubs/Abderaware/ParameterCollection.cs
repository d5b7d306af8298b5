// Stand-in for Abderaware.Net.Mime (outside MIME library): the parameters of a Content-Type field.
using System;
using System.Collections.Generic;

namespace Abderaware.Net.Mime
{
    public class ParameterCollection : List<KeyValuePair<string, string>>
    {
        public void Add(string name, string value)
        {
            Add(new KeyValuePair<string, string>(name, value));
        }

        public void Remove(string name)
        {
            RemoveAll(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
