/*
 * Lays out a filter row that has no separate label column. One cell spanning both columns holds a
 * container with a drop-down, a label line, a multi-line text box and a label for read-only mode.
 * The constructor sizes the text box to four rows and hides the label column. The cell's CSS class
 * is chosen during pre-render.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Filter row meant for filtering content by creating some type of expression.  Users will usually type something in a big text box
    /// and have a drop down list to select how to move the filter box.  Used primarily for the filters.aspx page.
    /// </summary>
    public class ContentFilterSetting : TextSetting
    {
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(12)]
        public int Rows
        {
            get { return TextBox.Rows; }
            set { TextBox.Rows = value; }
        }

        public DropDownList DropDownList = new DropDownList();

        public ContentFilterSetting() : base()
        {
            TextBox.Style["width"] = "375px";
            TextBox.Rows = 4;
            TextBox.TextMode = TextBoxMode.MultiLine;
            ShowLabelColumn = false;
        }

        protected override void CreateControls()
        {
            // The base CreateControls is not called here; this method fills colSetting and then
            // adds it to the row itself at the end.
            colSetting.ID = ID + "_Setting";           
            HtmlGenericControl container = new HtmlGenericControl();
            container.Attributes["class"] = "ContentFilterContainer";
            colSetting.Controls.Add(container);
            colSetting.ColumnSpan = 2;

            DropDownList.CssClass = "ContentDropDown";
            container.Controls.Add(DropDownList);
            // The span opened here stays open while up to two right-hand labels are appended, each
            // after a space, and it is closed with a line break below. Labels "Filter", "by" and
            // "name" render as "Filter by name".
            container.Controls.Add(new LiteralControl("<span class='Label'>" + GlobalString(LabelResourceID)));
            if(RightLabelResourceID.HasValue())
                container.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID)));
            if(RightLabelResourceID2.HasValue())
                container.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID2)));
            container.Controls.Add(new LiteralControl("<br /></span>"));

            TextBox.ID = ID + "_SettingText";
            TextBox.CssClass = "text";
            container.Controls.Add(TextBox);
            LabelForReadOnlyMode.ID = ID + "_ReadOnlyLabel";
            container.Controls.Add(LabelForReadOnlyMode);
            
            Controls.Add(colSetting);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A true ShortLabelColumn gives the plain "Setting" class; otherwise the cell is also
            // indented.
            colSetting.CssClass = ShortLabelColumn ? "Setting" : "Indent Setting";
        }
    }

}
