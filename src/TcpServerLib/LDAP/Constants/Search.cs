/*
 * Holds one constant listing space and comma as separator characters.
 */
namespace TcpServerLib.LDAP.Constants
{
    internal class Search
    {
        public const string COMMON_STRING_SPLIT_CHARACTERS = " ,";
        private Search() { }

    }
}
