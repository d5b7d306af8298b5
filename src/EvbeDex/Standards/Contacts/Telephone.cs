using System;

namespace EvbeDex.Standards.Contacts
{
    [Serializable]
    public class Telephone : TypedItem
    {
        public string TelephoneNumber = "";

        public Telephone(string telephoneNumber)
        {
            TelephoneNumber = telephoneNumber ?? "";
        }

        public void AddType(TelephoneTypes type)
        {
            AddTypeName(TypeName(type));
        }

        /// <summary>
        /// Whether the number has the type; VOICE, the vCard default, counts for any number not
        /// typed as fax, pager, cell, modem or video.
        /// </summary>
        public bool IsOfType(string name)
        {
            if (HasType(name))
                return true;
            return name.Equals("VOICE", StringComparison.OrdinalIgnoreCase) &&
                !HasType("FAX") && !HasType("PAGER") && !HasType("CELL") && !HasType("MODEM") && !HasType("VIDEO");
        }
    }
}
