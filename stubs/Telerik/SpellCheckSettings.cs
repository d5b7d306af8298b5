// Stand-in for Telerik.Web.UI (Telerik ASP.NET AJAX controls), which cannot be had. Only the members the web
// interface calls; renders plain HTML.

namespace Telerik.Web.UI
{
    /// <summary>
    /// The editor's spell check settings: dictionary language and folder, the per-user dictionary suffix and
    /// the matching algorithm.
    /// </summary>
    public class SpellCheckSettings
    {
        public string CustomDictionarySuffix { get; set; }
        public string DictionaryLanguage { get; set; } = "en-US";
        public string DictionaryPath { get; set; } = "~/App_Data/RadSpell/";
        public SpellCheckProvider SpellCheckProvider { get; set; } = SpellCheckProvider.TelerikProvider;
    }
}
