// Stand-in for Keyoti RapidSpell Web (Keyoti.RapidSpell, a spell checker control), which cannot be had. Only
// the members the web interface calls; renders plain HTML.

using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Keyoti.RapidSpell
{
    /// <summary>
    /// The spell check dialog. It checks the text posted (or passed in the query) as "TextToCheck": each
    /// misspelt word is listed with the engine's suggestions, above the "change to" box and the dialog's
    /// buttons (whose captions and labels the page sets). The user dictionary goes to the engine.
    /// </summary>
    public class RapidSpellWeb : WebControl
    {
        public RapidSpellWeb() : base(HtmlTextWriterTag.Div) { }

        public bool SSLFriendly { get; set; }
        public string LicenseKey { get; set; }
        public RapidSpellChecker CheckerEngine { get; set; } = new RapidSpellChecker();
        public UserDictionary UserDictionary { get; set; }
        public HtmlInputButton AddButton { get; } = Button("add", "Add");
        public HtmlInputButton ChangeAllButton { get; } = Button("changeAll", "Change All");
        public HtmlInputButton ChangeButton { get; } = Button("change", "Change");
        public HtmlInputButton FinishButton { get; } = Button("finish", "Finish");
        public HtmlInputButton IgnoreAllButton { get; } = Button("ignoreAll", "Ignore All");
        public HtmlInputButton IgnoreButton { get; } = Button("ignore", "Ignore");
        public HtmlInputButton UndoButton { get; } = Button("undo", "Undo");
        public Label ChangeToLabel { get; } = new Label { Text = "Change to:" };
        public Label SuggestionsLabel { get; } = new Label { Text = "Suggestions:" };

        private static HtmlInputButton Button(string id, string caption)
        {
            return new HtmlInputButton { ID = id, Value = caption };
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (UserDictionary != null)
                CheckerEngine.UserDictionary = UserDictionary;
            string text = HttpContext.Current == null ? null : HttpContext.Current.Request["TextToCheck"];

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rsMisspelled");
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (string word in CheckerEngine.FindMisspelledWords(text))
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                writer.RenderBeginTag(HtmlTextWriterTag.B);
                HttpUtility.HtmlEncode(word, writer);
                writer.RenderEndTag();
                writer.Write(" ");
                SuggestionsLabel.RenderControl(writer);
                writer.Write(" ");
                HttpUtility.HtmlEncode(string.Join(", ", CheckerEngine.FindSuggestions(word)), writer);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            ChangeToLabel.RenderControl(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$changeTo");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            foreach (HtmlInputButton b in new[] { IgnoreButton, IgnoreAllButton, AddButton, ChangeButton, ChangeAllButton, UndoButton, FinishButton })
                b.RenderControl(writer);
        }
    }
}
