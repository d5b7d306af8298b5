/*
 * Supplies shared display text through read-only static properties. Each getter passes one fixed
 * key, the property's own name prefixed with "@", to
 * EvbeDex.Common.ResourceManager.GetGlobalResourceString and returns whatever that call gives
 * back. The members hold no state and cache nothing, so they can be read in any order, and every
 * read repeats the lookup. Because the class is partial, these members join those declared in its
 * other parts to form one GlobalStrings type. The first group covers general labels; the rest are
 * CountryCode and one CountryCode_ member per two-letter suffix, from AD through OM in
 * alphabetical order.
 */
namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// A static class that returns translations of words or phrases that are used in many files within the site.
    /// </summary>
    public static partial class GlobalStrings
    {
        public static string CompanyName
        {
            // The getter is the only accessor and there is no setter, so callers cannot replace
            // the text; any change has to be made in the resource data behind the key.
            get
            {
                // Nothing is kept between calls, so ten reads of CompanyName while building one
                // page make ten lookups; a caller that uses the text many times in a loop can hold
                // it in a local variable instead.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CompanyName");
            }
        }

        public static string Completed
        {
            get
            {
                // The result is returned without any check or fallback, so whatever the lookup
                // yields, or any exception it throws, reaches the caller unchanged.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Completed");
            }
        }

        public static string Compose
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Compose");
            }
        }

        /// <summary>
        /// Conditions and every other member are static on a static class, so callers read them as
        /// GlobalStrings.Conditions without creating an instance, and no member depends on another
        /// having been read first.
        /// </summary>
        public static string Conditions
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Conditions");
            }
        }

        /// <summary>
        /// ConferenceRooms and ConfigurationTutorials sit side by side but reach separate resource
        /// entries; when a block is copied to add a new label, both the property name and the
        /// literal inside it must be changed, or two names will read the same entry.
        /// </summary>
        public static string ConferenceRooms
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ConferenceRooms");
            }
        }

        public static string ConfigurationTutorials
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ConfigurationTutorials");
            }
        }

        public static string Confirmed
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Confirmed");
            }
        }

        public static string ConfirmPassword
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ConfirmPassword");
            }
        }

        /// <summary>
        /// The compiler checks callers against the property name, not the key. Deleting
        /// ConflictedUsers breaks every caller at build time, whereas deleting only its resource
        /// entry leaves the build intact and shows up only when this getter runs.
        /// </summary>
        public static string ConflictedUsers
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ConflictedUsers");
            }
        }

        /// <summary>
        /// ConflictFormatString is returned exactly as stored. No arguments are inserted here,
        /// because a property cannot take parameters, so any placeholders in the text have to be
        /// filled by the caller, for example with string.Format.
        /// </summary>
        public static string ConflictFormatString
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ConflictFormatString");
            }
        }

        public static string Conflicts
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Conflicts");
            }
        }

        /// <summary>
        /// ConflictsFormatString has its own key, separate from the one used by
        /// ConflictFormatString, so the two texts are looked up independently. A caller must pick
        /// the one whose placeholders match the arguments it supplies.
        /// </summary>
        public static string ConflictsFormatString
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ConflictsFormatString");
            }
        }

        /// <summary>
        /// ConnectedServices, ConnectionFailed and Connections differ only after "Connect"; each
        /// key is written out in full rather than assembled from a shared prefix at run time, so a
        /// search for the complete key finds its one use.
        /// </summary>
        public static string ConnectedServices
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ConnectedServices");
            }
        }

        public static string ConnectionFailed
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ConnectionFailed");
            }
        }

        public static string Connections
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Connections");
            }
        }

        /// <summary>
        /// Contact, ContactInfo and Contacts are three separate entries. Neither the singular nor
        /// the plural is derived from the other by this code; each comes only from its own key.
        /// </summary>
        public static string Contact
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Contact");
            }
        }

        public static string ContactInfo
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ContactInfo");
            }
        }

        public static string Contacts
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Contacts");
            }
        }

        /// <summary>
        /// ContactEvbeDex sits after Contacts rather than in strict alphabetical place. Member
        /// order has no effect on how the class compiles or behaves, so the order here only helps
        /// readers.
        /// </summary>
        public static string ContactEvbeDex
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ContactEvbeDex");
            }
        }

        public static string ContactTitle
        {
            get
            {
                // ContactTitle's getter keeps the same single-call shape as its neighbours, so the
                // cost and failure behaviour of reading it are those of one lookup.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ContactTitle");
            }
        }

        public static string Contains
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Contains");
            }
        }

        public static string ContentFiltering
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@ContentFiltering");
            }
        }

        /// <summary>
        /// CookieDisclaimer is passed back with no trimming, encoding or length limit applied in
        /// this getter, so any handling of markup or long text has to happen where the text is
        /// shown.
        /// </summary>
        public static string CookieDisclaimer
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CookieDisclaimer");
            }
        }

        /// <summary>
        /// Copy and CopyToMailbox are separate lookups; the longer label is not built by adding to
        /// the shorter one, so each is edited on its own.
        /// </summary>
        public static string Copy
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Copy");
            }
        }

        public static string CopyToMailbox
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CopyToMailbox");
            }
        }

        public static string Count
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Count");
            }
        }

        public static string Country
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Country");
            }
        }

        /// <summary>
        /// CountryCode itself has no underscore suffix. It is a separate entry from the per-code
        /// members that follow, and reading it never returns the text of any single code.
        /// </summary>
        public static string CountryCode
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode");
            }
        }

        public static string CountryCode_AD
        {
            get
            {
                // The code is part of a fixed literal, not a parameter, so the class offers no
                // lookup that turns a code held in a variable into its text. A caller holding such
                // a value needs its own mapping to these members or to their keys.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AD");
            }
        }

        public static string CountryCode_AE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AE");
            }
        }

        public static string CountryCode_AF
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AF");
            }
        }

        public static string CountryCode_AG
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AG");
            }
        }

        public static string CountryCode_AI
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AI");
            }
        }

        public static string CountryCode_AL
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AL");
            }
        }

        public static string CountryCode_AM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AM");
            }
        }

        /// <summary>
        /// CountryCode_AN keeps the same pattern as its neighbours. The getter does not test
        /// whether its suffix belongs to any list of codes; it only passes the key.
        /// </summary>
        public static string CountryCode_AN
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AN");
            }
        }

        public static string CountryCode_AO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AO");
            }
        }

        /// <summary>
        /// CountryCode_AP sits between AO and AQ, following the order by suffix that the whole
        /// per-code list keeps; holding to that order makes a doubled code easy to spot when the
        /// list is edited.
        /// </summary>
        public static string CountryCode_AP
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AP");
            }
        }

        public static string CountryCode_AQ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AQ");
            }
        }

        public static string CountryCode_AR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AR");
            }
        }

        public static string CountryCode_AS
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AS");
            }
        }

        public static string CountryCode_AT
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AT");
            }
        }

        public static string CountryCode_AU
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AU");
            }
        }

        public static string CountryCode_AW
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AW");
            }
        }

        /// <summary>
        /// A second member named CountryCode_AX, here or in any other part of the partial class,
        /// stops the build because all parts form one type. A duplicate key string under a
        /// different name would still compile, and both members would read the same entry.
        /// </summary>
        public static string CountryCode_AX
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AX");
            }
        }

        public static string CountryCode_AZ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_AZ");
            }
        }

        /// <summary>
        /// CountryCode_BA starts the B block. The suffix letters are upper case in both the name
        /// and the key, but the two are typed separately, so a change of case in one does not carry
        /// into the other.
        /// </summary>
        public static string CountryCode_BA
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BA");
            }
        }

        public static string CountryCode_BB
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BB");
            }
        }

        public static string CountryCode_BD
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BD");
            }
        }

        public static string CountryCode_BE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BE");
            }
        }

        public static string CountryCode_BF
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BF");
            }
        }

        public static string CountryCode_BG
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BG");
            }
        }

        /// <summary>
        /// CountryCode_BH, like every member, needs both parts to stay matched: the C# name that
        /// callers compile against and the string that the resource data is looked up by.
        /// </summary>
        public static string CountryCode_BH
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BH");
            }
        }

        public static string CountryCode_BI
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BI");
            }
        }

        public static string CountryCode_BJ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BJ");
            }
        }

        public static string CountryCode_BL
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BL");
            }
        }

        public static string CountryCode_BM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BM");
            }
        }

        public static string CountryCode_BN
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BN");
            }
        }

        public static string CountryCode_BO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BO");
            }
        }

        public static string CountryCode_BQ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BQ");
            }
        }

        public static string CountryCode_BR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BR");
            }
        }

        public static string CountryCode_BS
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BS");
            }
        }

        public static string CountryCode_BT
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BT");
            }
        }

        public static string CountryCode_BV
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BV");
            }
        }

        public static string CountryCode_BW
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BW");
            }
        }

        public static string CountryCode_BY
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BY");
            }
        }

        public static string CountryCode_BZ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_BZ");
            }
        }

        /// <summary>
        /// CountryCode_CA is read the same way as every other code. No culture, region or user
        /// argument is passed by this getter, so any variation in the returned text comes from
        /// outside it.
        /// </summary>
        public static string CountryCode_CA
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CA");
            }
        }

        /// <summary>
        /// Each per-code getter is independent, so reading CountryCode_CC does not warm up, load or
        /// cache anything for CountryCode_CD or any other member.
        /// </summary>
        public static string CountryCode_CC
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CC");
            }
        }

        public static string CountryCode_CD
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CD");
            }
        }

        public static string CountryCode_CF
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CF");
            }
        }

        public static string CountryCode_CG
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CG");
            }
        }

        public static string CountryCode_CH
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CH");
            }
        }

        public static string CountryCode_CI
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CI");
            }
        }

        public static string CountryCode_CK
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CK");
            }
        }

        public static string CountryCode_CL
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CL");
            }
        }

        public static string CountryCode_CM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CM");
            }
        }

        public static string CountryCode_CN
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CN");
            }
        }

        public static string CountryCode_CO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CO");
            }
        }

        public static string CountryCode_CR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CR");
            }
        }

        public static string CountryCode_CU
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CU");
            }
        }

        public static string CountryCode_CV
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CV");
            }
        }

        public static string CountryCode_CW
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CW");
            }
        }

        public static string CountryCode_CX
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CX");
            }
        }

        public static string CountryCode_CY
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CY");
            }
        }

        public static string CountryCode_CZ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_CZ");
            }
        }

        /// <summary>
        /// Showing a list of all codes through these properties makes one lookup per member read;
        /// reading every code from AD to OM on each request repeats that whole run of calls each
        /// time.
        /// </summary>
        public static string CountryCode_DE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_DE");
            }
        }

        public static string CountryCode_DJ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_DJ");
            }
        }

        public static string CountryCode_DK
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_DK");
            }
        }

        public static string CountryCode_DM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_DM");
            }
        }

        public static string CountryCode_DO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_DO");
            }
        }

        public static string CountryCode_DZ
        {
            get
            {
                // CountryCode_DZ closes the D block; the next member, CountryCode_EC, starts the E
                // block, with no separator or grouping member between the letter groups.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_DZ");
            }
        }

        public static string CountryCode_EC
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_EC");
            }
        }

        public static string CountryCode_EE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_EE");
            }
        }

        public static string CountryCode_EG
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_EG");
            }
        }

        public static string CountryCode_EH
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_EH");
            }
        }

        public static string CountryCode_ER
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_ER");
            }
        }

        public static string CountryCode_ES
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_ES");
            }
        }

        public static string CountryCode_ET
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_ET");
            }
        }

        /// <summary>
        /// CountryCode_EU is written like the two-letter members around it, and the class treats it
        /// no differently; its place between ET and FI follows the same alphabetical order.
        /// </summary>
        public static string CountryCode_EU
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_EU");
            }
        }

        public static string CountryCode_FI
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_FI");
            }
        }

        public static string CountryCode_FJ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_FJ");
            }
        }

        public static string CountryCode_FK
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_FK");
            }
        }

        public static string CountryCode_FM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_FM");
            }
        }

        public static string CountryCode_FO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_FO");
            }
        }

        public static string CountryCode_FR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_FR");
            }
        }

        /// <summary>
        /// Adding a code means copying one block such as this one, changing the suffix in both the
        /// name and the key, placing it by suffix, and adding a matching resource entry; the
        /// compiler can only check the first of these steps.
        /// </summary>
        public static string CountryCode_FX
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_FX");
            }
        }

        public static string CountryCode_GA
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GA");
            }
        }

        /// <summary>
        /// Because these are properties, GlobalStrings.CountryCode_GB looks like a plain value to
        /// callers, but each access runs the getter, so a debugger watch or a repeated data-binding
        /// refresh on it also makes a lookup.
        /// </summary>
        public static string CountryCode_GB
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GB");
            }
        }

        public static string CountryCode_GD
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GD");
            }
        }

        public static string CountryCode_GE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GE");
            }
        }

        public static string CountryCode_GF
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GF");
            }
        }

        public static string CountryCode_GG
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GG");
            }
        }

        public static string CountryCode_GH
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GH");
            }
        }

        public static string CountryCode_GI
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GI");
            }
        }

        public static string CountryCode_GL
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GL");
            }
        }

        public static string CountryCode_GM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GM");
            }
        }

        public static string CountryCode_GN
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GN");
            }
        }

        public static string CountryCode_GP
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GP");
            }
        }

        public static string CountryCode_GQ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GQ");
            }
        }

        public static string CountryCode_GR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GR");
            }
        }

        public static string CountryCode_GS
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GS");
            }
        }

        public static string CountryCode_GT
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GT");
            }
        }

        public static string CountryCode_GU
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GU");
            }
        }

        public static string CountryCode_GW
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GW");
            }
        }

        public static string CountryCode_GY
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_GY");
            }
        }

        /// <summary>
        /// The properties read and write no field of this class, so concurrent reads of
        /// CountryCode_HK or any other member share no state here; anything shared lies inside the
        /// resource manager call.
        /// </summary>
        public static string CountryCode_HK
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_HK");
            }
        }

        public static string CountryCode_HM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_HM");
            }
        }

        public static string CountryCode_HN
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_HN");
            }
        }

        public static string CountryCode_HR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_HR");
            }
        }

        public static string CountryCode_HT
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_HT");
            }
        }

        public static string CountryCode_HU
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_HU");
            }
        }

        public static string CountryCode_ID
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_ID");
            }
        }

        public static string CountryCode_IE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IE");
            }
        }

        public static string CountryCode_IL
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IL");
            }
        }

        public static string CountryCode_IM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IM");
            }
        }

        public static string CountryCode_IN
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IN");
            }
        }

        public static string CountryCode_IO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IO");
            }
        }

        public static string CountryCode_IQ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IQ");
            }
        }

        public static string CountryCode_IR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IR");
            }
        }

        public static string CountryCode_IS
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IS");
            }
        }

        public static string CountryCode_IT
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_IT");
            }
        }

        public static string CountryCode_JE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_JE");
            }
        }

        public static string CountryCode_JM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_JM");
            }
        }

        public static string CountryCode_JO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_JO");
            }
        }

        /// <summary>
        /// CountryCode_JP, like all members, returns a string only; no other data about the code is
        /// produced by this getter.
        /// </summary>
        public static string CountryCode_JP
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_JP");
            }
        }

        public static string CountryCode_KE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KE");
            }
        }

        public static string CountryCode_KG
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KG");
            }
        }

        public static string CountryCode_KH
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KH");
            }
        }

        public static string CountryCode_KI
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KI");
            }
        }

        public static string CountryCode_KM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KM");
            }
        }

        public static string CountryCode_KN
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KN");
            }
        }

        public static string CountryCode_KP
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KP");
            }
        }

        /// <summary>
        /// CountryCode_KR and CountryCode_KP differ by one letter in both name and key; a slip when
        /// editing either literal would point a member at its neighbour's entry and still compile.
        /// </summary>
        public static string CountryCode_KR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KR");
            }
        }

        public static string CountryCode_KW
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KW");
            }
        }

        public static string CountryCode_KY
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KY");
            }
        }

        public static string CountryCode_KZ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_KZ");
            }
        }

        /// <summary>
        /// CountryCode_LA begins the L block; as in every block, the suffix decides the position,
        /// not the text that the key returns.
        /// </summary>
        public static string CountryCode_LA
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LA");
            }
        }

        public static string CountryCode_LB
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LB");
            }
        }

        public static string CountryCode_LC
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LC");
            }
        }

        public static string CountryCode_LI
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LI");
            }
        }

        public static string CountryCode_LK
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LK");
            }
        }

        public static string CountryCode_LR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LR");
            }
        }

        public static string CountryCode_LS
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LS");
            }
        }

        public static string CountryCode_LT
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LT");
            }
        }

        public static string CountryCode_LU
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LU");
            }
        }

        public static string CountryCode_LV
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LV");
            }
        }

        public static string CountryCode_LY
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_LY");
            }
        }

        /// <summary>
        /// CountryCode_MA opens the M block, the longest group of codes in this part, running from
        /// MA to MZ in suffix order.
        /// </summary>
        public static string CountryCode_MA
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MA");
            }
        }

        public static string CountryCode_MC
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MC");
            }
        }

        public static string CountryCode_MD
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MD");
            }
        }

        public static string CountryCode_ME
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_ME");
            }
        }

        public static string CountryCode_MF
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MF");
            }
        }

        public static string CountryCode_MG
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MG");
            }
        }

        public static string CountryCode_MH
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MH");
            }
        }

        public static string CountryCode_MK
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MK");
            }
        }

        public static string CountryCode_ML
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_ML");
            }
        }

        public static string CountryCode_MM
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MM");
            }
        }

        public static string CountryCode_MN
        {
            get
            {
                // The value for CountryCode_MN is fetched each time with the same key, so changing
                // the resource data changes what later reads return without changing any caller.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MN");
            }
        }

        public static string CountryCode_MO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MO");
            }
        }

        public static string CountryCode_MP
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MP");
            }
        }

        public static string CountryCode_MQ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MQ");
            }
        }

        public static string CountryCode_MR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MR");
            }
        }

        public static string CountryCode_MS
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MS");
            }
        }

        public static string CountryCode_MT
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MT");
            }
        }

        public static string CountryCode_MU
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MU");
            }
        }

        public static string CountryCode_MV
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MV");
            }
        }

        public static string CountryCode_MW
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MW");
            }
        }

        public static string CountryCode_MX
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MX");
            }
        }

        public static string CountryCode_MY
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MY");
            }
        }

        public static string CountryCode_MZ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_MZ");
            }
        }

        /// <summary>
        /// CountryCode_NA uses the suffix "NA" exactly as written, placed first in the N block
        /// ahead of NC.
        /// </summary>
        public static string CountryCode_NA
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NA");
            }
        }

        public static string CountryCode_NC
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NC");
            }
        }

        public static string CountryCode_NE
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NE");
            }
        }

        public static string CountryCode_NF
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NF");
            }
        }

        public static string CountryCode_NG
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NG");
            }
        }

        public static string CountryCode_NI
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NI");
            }
        }

        public static string CountryCode_NL
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NL");
            }
        }

        /// <summary>
        /// CountryCode_NO follows the shared rule: no member here builds its key from nameof or any
        /// other run-time value, so each literal must be kept in step with its property name by
        /// hand.
        /// </summary>
        public static string CountryCode_NO
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NO");
            }
        }

        public static string CountryCode_NP
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NP");
            }
        }

        public static string CountryCode_NR
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NR");
            }
        }

        public static string CountryCode_NU
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NU");
            }
        }

        public static string CountryCode_NZ
        {
            get
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_NZ");
            }
        }

        /// <summary>
        /// CountryCode_OM is the last member in this part. Further codes can go after it in suffix
        /// order or into another part of GlobalStrings; either place yields the same compiled type.
        /// </summary>
        public static string CountryCode_OM
        {
            get
            {
                // As with every getter above, only the key is passed, so the text returned for
                // "@CountryCode_OM" depends entirely on the resource data behind that key.
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@CountryCode_OM");
            }
        }
    }
}
