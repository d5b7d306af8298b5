// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class CompleteNameType
    {
        public string FirstName { get; set; }
        public string FullName { get; set; }
        public string Initials { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Nickname { get; set; }
        public string Suffix { get; set; }
        public string Title { get; set; }
        public string YomiFirstName { get; set; }
        public string YomiLastName { get; set; }
    }
}
