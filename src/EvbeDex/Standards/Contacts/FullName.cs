using System;

namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// A vCard N: the parts of a person's name.
    /// </summary>
    [Serializable]
    public class FullName
    {
        public string Prefix = "";
        public string GivenName = "";
        public string AdditionalNames = "";
        public string FamilyName = "";
        public string Suffix = "";

        public FullName(string prefix, string givenName, string additionalNames, string familyName, string suffix)
        {
            Prefix = prefix ?? "";
            GivenName = givenName ?? "";
            AdditionalNames = additionalNames ?? "";
            FamilyName = familyName ?? "";
            Suffix = suffix ?? "";
        }

        public bool IsEmpty
        {
            get { return (Prefix + GivenName + AdditionalNames + FamilyName + Suffix).Trim().Length == 0; }
        }
    }
}
