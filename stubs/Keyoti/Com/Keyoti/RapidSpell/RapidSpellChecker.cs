// Stand-in for Keyoti RapidSpell Web (Keyoti.RapidSpell, a spell checker control), which cannot be had. Only
// the members the web interface calls; renders plain HTML.

namespace Com.Keyoti.RapidSpell
{
    /// <summary>
    /// The older release's name (Com.Keyoti.RapidSpell) of the spell check engine; the same engine.
    /// </summary>
    public class RapidSpellChecker : global::Keyoti.RapidSpell.RapidSpellChecker
    {
    }
}
