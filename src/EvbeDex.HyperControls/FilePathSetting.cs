/*
 * Validates a text setting's value as a local file path, adding one client check for each enabled
 * rule. On the server, the text setting's own validation runs first, and an empty value passes
 * when none is required. The path is then expanded, and network paths, unrooted or malformed paths
 * and bare roots are rejected. These checks read the text box, which holds the expanded path only
 * when SimplifyAndRootPath is on.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.IO;
using System.Globalization;

namespace EvbeDex.HyperControls
{
    public class FilePathSetting : TextSetting
    {
        /// <summary>
        /// Text setting for entering a file path.
        /// </summary>
        public FilePathSetting()
            : base()
        {
            // By default every rule is on and a value is required, while the entered text is left
            // as typed.
            RequiresNoUNC = true;
            RequiresNoRoot = true;
            RequiresNoUnRooted = true;
            RequiresValidPath = true;
            SimplifyAndRootPath = false;
            Columns = 30;
            RequiresValue = true;
        }

        /// <summary>
        /// Forces the path to not be a network (UNC) path.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool RequiresNoUNC { get; set; }

        /// <summary>
        /// Rejects a path that consists only of a root directory.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool RequiresNoRoot { get; set; }

        /// <summary>
        /// Only accepts rooted file paths.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool RequiresNoUnRooted { get; set; }

        /// <summary>
        /// Determines whether the textbox contents should be replaced
        /// with the full file path.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool SimplifyAndRootPath { get; set; }

        /// <summary>
        /// Determines whether the textbox contents are a valid local file path.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool RequiresValidPath { get; set; }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);

            if (RequiresNoUNC)
                settings.VMs.Add("vmUNC");
            if (RequiresNoRoot)
                settings.VMs.Add("vmFileRoot");
            if (RequiresNoUnRooted)
                settings.VMs.Add("vmFileUnRooted");
            if (RequiresValidPath)
                settings.VMs.Add("vmValidPath");
        }

        protected override void Render(HtmlTextWriter output)
        {
            // The CSS class is set on every render, replacing any class the text box already had.
            TextBox.CssClass = "text PathTextBox";
            base.Render(output);
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;

            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;

            if (!base.Validate(validationGroup, out reason))
                return false;
            if (!RequiresValue && TextBox.Text.IsNullOrEmpty())
                return true;

            string path;
            try
            {
                // Any exception from GetFullPath, such as for illegal characters, makes the value
                // invalid.
                path = Path.GetFullPath(TextBox.Text);
                if (SimplifyAndRootPath)
                    TextBox.Text = path;
            }
            catch (Exception)
            {
                return false;
            }

            // A network path such as \\server\share is refused here.
            if (RequiresNoUNC && TextBox.Text.StartsWith(@"\\"))
                return false;

            if (RequiresNoUnRooted)
            {
                // IsPathRooted accepts \folder, so text that starts with one backslash or contains
                // a doubled one elsewhere is refused too. C:\data passes, but C:\a\\b does not.
                if (!Path.IsPathRooted(TextBox.Text) || TextBox.Text.StartsWith(@"\") ||
                    TextBox.Text.Contains(@"\\"))
                    return false;
            }

            string str = Path.GetPathRoot(TextBox.Text);
            // C:\ is its own root and is refused, while C:\data has the root C:\ and passes. The
            // comparison ignores case.
            if (RequiresNoRoot && string.Compare(TextBox.Text, str, true, CultureInfo.InvariantCulture) == 0)
                return false;

            return true;
        }
    }
}
