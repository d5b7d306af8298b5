using System;

namespace EvbeDex.Standards.Contacts
{
    [Serializable]
    public class Email : TypedItem
    {
        public string EmailAddress = "";

        public Email(string emailAddress)
        {
            EmailAddress = emailAddress ?? "";
        }

        public void AddType(EmailTypes type)
        {
            AddTypeName(TypeName(type));
        }
    }
}
