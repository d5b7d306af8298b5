using System;
using System.Collections.Generic;

namespace EvbeDex.Standards.Contacts
{
    [Serializable]
    public class TelephoneCollection : List<Telephone>
    {
        /// <summary>
        /// The first number having all the types (see Telephone.IsOfType), or null.
        /// </summary>
        public Telephone GetTelephone(params string[] types)
        {
            return Find(t => Array.TrueForAll(types, type => t.IsOfType(type)));
        }
    }
}
