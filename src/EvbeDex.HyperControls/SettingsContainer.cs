using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// This control is for containing <see cref="BaseSetting"/> controls
    /// </summary>
    [ToolboxData("<{0}:SettingsContainer runat=\"server\" />")]  //Determines the string to render in the toolbox for the tag
    public class SettingsContainer : Table
    {
        /// <summary>
        /// Use the setting in DefaultMarginSetting.  Defaults to false.
        /// </summary>
        public static bool DefaultMarginSetting = false;

        /// <summary>
        /// The default class to use if one isn't set.
        /// </summary>
        public static string DefaultCssClass = "SettingsContainer";        

        /// <summary>
        /// Controls whether or not to add a margin top class (SCMarginTop) to the class
        /// </summary>
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Behavior")]
        public bool MarginTop { get; set; }

        /// <summary>
        /// Determines whether or not to automatically separate rows based on whether a row has a label column or not. The label column needs to be visible for it to be a factor.
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AutoSeparateRows { get; set; }
        
        private bool _showLabelColumn = true;
        /// <summary>
        /// Determines whether or not to show the label columns for any setting that has one.
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ShowLabelColumn
        {
            get
            {
                return _showLabelColumn;
            }
            set
            {
                _showLabelColumn = value;
            }
        }

        /// <summary>
        /// Determines whether or not to show the label columns as one line instead of two- that is, if the Description isn't set to show in its own line, only one line will show.
        /// </summary>
        public bool ShortLabelColumn { get; set; }

        /// <summary>
        /// Determines if the label column should be extended/indented when showing the label column in 1 line format.
        /// </summary>
        public bool ShortLabelColumnIndented { get; set; }

        /// <summary>
        /// Static defaults are read at construction, so changing DefaultMarginSetting or
        /// DefaultCssClass only affects containers created afterwards.
        /// </summary>
        public SettingsContainer()
            : base()
        {
            MarginTop = DefaultMarginSetting;
            CssClass = DefaultCssClass;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Label options are pushed onto child settings before rendering, overwriting any
            // values set on the settings themselves; headers are skipped and keep their own.
            foreach (Control cont in Controls)
            {
                BaseSetting cur = cont as BaseSetting;
                if (cur != null && !(cur is SettingsHeader))
                {
                    cur.ShowLabelColumn = ShowLabelColumn;
                    cur.ShortLabelColumn = ShortLabelColumn;
                    cur.ShortLabelColumnIndented = ShortLabelColumnIndented;
                }                    
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The unmodified class is captured before the margin suffix is appended, so the
            // secondary tables opened by repeatedString never get SCMarginTop.
            string curCssClass = CssClass;        
            if (MarginTop)
            {
                // This appends to CssClass on every render, so a control rendered more than once
                // accumulates repeated " SCMarginTop" suffixes.
                CssClass += " SCMarginTop";
            }

            if (!AutoSeparateRows)
            {
                base.Render(writer);
                return;
            }     
            
            // Closes the current table and opens a new one; headers and multi-line settings are
            // each wrapped between two of these so they sit in their own table.
            string repeatedString = String.Format("</table><table border=\"0\" class=\"{0} SCSecondary\">", curCssClass);
            bool foundControls = false;
            this.RenderBeginTag(writer);
            foreach (Control curControl in Controls)
            {
                // Ordinary settings stay together in the current table until a header or
                // multi-line setting breaks the run.
                if (!(curControl is SettingsHeader) && !(curControl is MultiLineTextSetting) && !(curControl is MultiLineTextSettingEx))
                {
                    foundControls = true;
                    curControl.RenderControl(writer);
                }
                else
                {
                    // A separator is written before a breaking row only when rows were rendered
                    // since the last break, so two breaking rows in a row yield one empty table
                    // between them rather than two.
                    if (foundControls)
                        writer.Write(repeatedString);
                    curControl.RenderControl(writer);
                    writer.Write(repeatedString);
                    foundControls = false;
                }
            }
            this.RenderEndTag(writer);
        }
    }
}
