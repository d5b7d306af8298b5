/*
 * Selects the authentication source, using the fixed integer values 0 to 2.
 */
namespace ZallaLio.Config
{
    public enum AuthenticationType
    {
        ZallaLio = 0,
        MicrosoftActiveDirectory = 1,
        NovelleDirectory = 2
    }
}
