using System;
using System.Collections.Generic;

namespace EvbeDex.Standards.Contacts
{
    [Serializable]
    public class EmailCollection : List<Email>
    {
        /// <summary>
        /// The first address with the type, or null.
        /// </summary>
        public Email GetEmail(string type)
        {
            return Find(e => e.HasType(type));
        }

        public Email GetEmail(int index)
        {
            return index >= 0 && index < Count ? this[index] : null;
        }
    }
}
