// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class ContactItemType : ItemType
    {
        public string AssistantName { get; set; }
        public DateTime Birthday { get; set; }
        public bool BirthdaySpecified { get; set; }
        public string BusinessHomePage { get; set; }
        public string[] Children { get; set; }
        public string[] Companies { get; set; }
        public string CompanyName { get; set; }
        public CompleteNameType CompleteName { get; set; }
        public ContactSourceType ContactSource { get; set; }
        public bool ContactSourceSpecified { get; set; }
        public string Department { get; set; }
        public string DisplayName { get; set; }
        public EmailAddressDictionaryEntryType[] EmailAddresses { get; set; }
        public string FileAs { get; set; }
        public FileAsMappingType FileAsMapping { get; set; }
        public bool FileAsMappingSpecified { get; set; }
        public string GivenName { get; set; }
        public ImAddressDictionaryEntryType[] ImAddresses { get; set; }
        public string Initials { get; set; }
        public string JobTitle { get; set; }
        public string Manager { get; set; }
        public string MiddleName { get; set; }
        public string Mileage { get; set; }
        public string Nickname { get; set; }
        public string OfficeLocation { get; set; }
        public PhoneNumberDictionaryEntryType[] PhoneNumbers { get; set; }
        public PhysicalAddressDictionaryEntryType[] PhysicalAddresses { get; set; }
        public string Profession { get; set; }
        public string SpouseName { get; set; }
        public string Surname { get; set; }
        public DateTime WeddingAnniversary { get; set; }
        public bool WeddingAnniversarySpecified { get; set; }
    }
}
