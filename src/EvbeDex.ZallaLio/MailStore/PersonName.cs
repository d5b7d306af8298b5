/*
 * Holds the parts of a person's name as plain strings, each starting as an empty string rather
 * than null. Instances come only from the GetPersonName overloads, since the constructor is
 * private. Each overload copies just its non-null arguments, so a null argument leaves that field
 * empty.
 */
namespace EvbeDex.ZallaLio.MailStore
{
    public class PersonName
    {
        public string DisplayAs = "";
        public string FullName = "";
        public string FirstName = "";
        public string MiddleName = "";
        public string LastName = "";
        public string Title = "";
        public string Suffix = "";

        private PersonName() { }

        public static PersonName GetPersonName()
        {
            return new PersonName();
        }

        public static PersonName GetPersonName(string displayAs)
        {
            PersonName personName = new PersonName();

            if (displayAs != null) personName.DisplayAs = displayAs;

            return personName;
        }

        /// <summary>
        /// The individual name parts stay empty with this overload.
        /// </summary>
        public static PersonName GetPersonName(string displayAs, string fullName)
        {
            PersonName personName = new PersonName();

            if (displayAs != null) personName.DisplayAs = displayAs;
            if (fullName != null) personName.FullName = fullName;

            return personName;
        }

        /// <summary>
        /// FullName is not set here and stays empty, and no part is combined into another.
        /// </summary>
        public static PersonName GetPersonName(string displayAs, string firstName, string middleName, string lastName, string title, string suffix)
        {
            PersonName personName = new PersonName();

            if (displayAs != null) personName.DisplayAs = displayAs;
            if (firstName != null) personName.FirstName = firstName;
            if (middleName != null) personName.MiddleName = middleName;
            if (lastName != null) personName.LastName = lastName;
            if (title != null) personName.Title = title;
            if (suffix != null) personName.Suffix = suffix;

            return personName;
        }
    }
}
