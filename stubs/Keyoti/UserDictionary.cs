// Stand-in for Keyoti RapidSpell Web (Keyoti.RapidSpell, a spell checker control), which cannot be had. Only
// the members the web interface calls; renders plain HTML.

using System.Collections;

namespace Keyoti.RapidSpell
{
    /// <summary>
    /// The user's own words, which the checker accepts as correct; subclasses decide where they are kept.
    /// </summary>
    public abstract class UserDictionary
    {
        public abstract bool AddWord(string word);
        public abstract bool IsValid();
        public abstract int ReadAll(ArrayList list);
        public abstract bool ReloadDictionary();
        public abstract bool RemoveWord(string word);
        public abstract void SaveList(ArrayList newList);
    }
}
