// Stand-in for Keyoti RapidSpell Web (Keyoti.RapidSpell, a spell checker control), which cannot be had. Only
// the members the web interface calls; renders plain HTML.

namespace Keyoti.RapidSpell
{
    /// <summary>
    /// The word parsing rules of a language.
    /// </summary>
    public enum LanguageType
    {
        English,
        AmericanEnglish,
        BritishEnglish,
        Dutch,
        German,
        Spanish,
        Italian,
        Polish,
        Portuguese,
        French
    }
}
