using System;
using System.Collections.Generic;

namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// A vCard value carrying types such as "HOME;FAX" (Types, joined by ';').
    /// </summary>
    [Serializable]
    public abstract class TypedItem
    {
        public string Types = "";

        protected void AddTypeName(string name)
        {
            if (!HasType(name))
                Types = Types.Length == 0 ? name : Types + ";" + name;
        }

        public bool HasType(string name)
        {
            foreach (string type in Types.Split(';', ','))
            {
                if (type.Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        internal static string TypeName(object type)
        {
            string name = type.ToString().ToUpperInvariant();
            return name == "PREFERRED" ? "PREF" : name;
        }
    }
}
