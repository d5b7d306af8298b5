using System;
using System.Collections;

namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// A vCard ORG: the organisation's name and its units (Values).
    /// </summary>
    [Serializable]
    public class Organization
    {
        public string Name = "";
        public string Department = "";
        public ArrayList Values = new ArrayList();

        public Organization(string[] values)
        {
            if (values != null)
                Values.AddRange(values);
        }
    }
}
