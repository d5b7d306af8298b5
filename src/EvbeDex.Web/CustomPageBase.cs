using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using EvbeDex.HyperControls;

namespace EvbeDex.Web
{
    /// <summary>
    /// Base of the web interface's pages: the result messages a page shows after an action, its
    /// skin part and titles, and the server validation of its settings.
    /// </summary>
    public class CustomPageBase : Page
    {
        /// <summary>
        /// The message of a failed and of a succeeded action, shown by the skin's content control.
        /// </summary>
        public string ResultFailure = string.Empty;
        public string ResultSuccess = string.Empty;

        /// <summary>
        /// The skin part whose header and footer controls frame the page ("Standard",
        /// "SystemAdmin"); empty for none.
        /// </summary>
        public string SkinPart = string.Empty;

        /// <summary>
        /// The title shown in the page's heading.
        /// </summary>
        public string PageTitle = string.Empty;

        /// <summary>
        /// The title of the browser window.
        /// </summary>
        public virtual string HTMLTitle
        {
            get { return PageTitle; }
        }

        /// <summary>
        /// The server's current time, as the pages show it.
        /// </summary>
        public static string ServerTimeString
        {
            get { return DateTime.Now.ToString("g"); }
        }

        /// <summary>
        /// The name of the editor's toolbar for the full editor.
        /// </summary>
        public static string GetDefaultFullToolbar(HttpContext context)
        {
            return "Full";
        }

        /// <summary>
        /// Adds markup (meta, link, script) to the page's head.
        /// </summary>
        public void AddHeadItem(string html)
        {
            if (Header != null)
                Header.Controls.Add(new LiteralControl(html));
        }

        /// <summary>
        /// Every setting row on the page, in page order.
        /// </summary>
        public void FindValidatedControls(out List<BaseSetting> settings)
        {
            settings = new List<BaseSetting>();
            FindValidatedControls(this, settings);
        }

        private static void FindValidatedControls(Control parent, List<BaseSetting> settings)
        {
            foreach (Control control in parent.Controls)
            {
                BaseSetting setting = control as BaseSetting;
                if (setting != null)
                    settings.Add(setting);
                if (control.HasControls())
                    FindValidatedControls(control, settings);
            }
        }

        /// <summary>
        /// Validates every setting of the group (all for an empty group). The first that fails
        /// puts its reason into ResultFailure and, with setFocus, takes the focus; with resize the
        /// popup holding the page is asked (document.ResizeEvent) to fit the message; then false.
        /// </summary>
        public bool ValidateSettings(string validationGroup = "", bool setFocus = true, bool resize = false)
        {
            List<BaseSetting> settings;
            FindValidatedControls(out settings);
            foreach (BaseSetting setting in settings)
            {
                string reason;
                if (!setting.Validate(validationGroup, out reason))
                {
                    ResultFailure = reason;
                    setting.RecentlyValidated = true;
                    if (setFocus)
                        setting.Focus();
                    if (resize)
                        ScriptManager.RegisterStartupScript(this, GetType(), "ResizeWindow", "if (document.ResizeEvent) document.ResizeEvent();", true);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ValidateSettings for all settings; when one fails, the popup holding the page is asked
        /// to resize to fit the failure message now shown.
        /// </summary>
        public bool ValidateSettingsAndResize()
        {
            return ValidateSettings("", true, true);
        }

        /// <summary>
        /// Shows the failure of a field the page checks itself, in the words a setting uses for it
        /// ("@Validation_NotBlank" for a required field), with the field's name.
        /// </summary>
        public void SetFieldValidationFailure(string fieldName, ValidationFailureType type = ValidationFailureType.Required)
        {
            ResultFailure = string.Format(EvbeDex.Common.ResourceManager.GetGlobalResourceString("@Validation_NotBlank"), fieldName);
        }
    }
}
