// Stand-in for Keyoti RapidSpell Web (Keyoti.RapidSpell, a spell checker control), which cannot be had. Only
// the members the web interface calls; renders plain HTML.

namespace Com.Keyoti.RapidSpell
{
    /// <summary>
    /// The older release's name (Com.Keyoti.RapidSpell) of the spell check dialog; the same control.
    /// </summary>
    public class RapidSpellWeb : global::Keyoti.RapidSpell.RapidSpellWeb
    {
    }
}
