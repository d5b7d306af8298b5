using System.Web;
using System.Web.UI;
using Telerik.Web.UI;
using EvbeDex.Web.HttpHandlers;

namespace RenbeRix.HelperClasses.Skinning
{
    /// <summary>
    /// Base of the skin helpers for the Telerik controls: each control gets the site's "EvbeDex"
    /// skin from the "Telerik" common style sheet instead of its embedded skins; the pickers and
    /// calendars are set up as STRadHelper does.
    /// </summary>
    public class RadHelper
    {
        /// <summary>
        /// The text encoded for a query string value.
        /// </summary>
        protected static string MakeUrlSafe(string text)
        {
            return HttpUtility.UrlEncode(text ?? string.Empty);
        }

        /// <summary>
        /// Links the "Telerik" style sheet and gives the control the site's skin.
        /// </summary>
        protected static void ApplySkin(RadWebControl control, Page thePage)
        {
            CommonCssHandler.RegisterCommonCssFile(thePage, "Telerik");
            control.EnableEmbeddedSkins = false;
            control.EnableEmbeddedBaseStylesheet = false;
            control.Skin = "EvbeDex";
        }

        // The skin path and images are those of the page's skin; the calendar images follow the
        // page theme already, so they are not needed here.
        protected static void SetupInternal(RadCalendar calendar, Page thePage, string skinPath, string skinImages)
        {
            STRadHelper.SetupCalendar(calendar, thePage);
        }

        protected static void SetupInternal(RadDateTimePicker dtpick, Page thePage, string skinPath, string skinImages)
        {
            STRadHelper.Setup(dtpick, thePage);
        }

        protected static void SetupInternal(RadTimePicker dtpick, Page thePage, string skinPath, string skinImages)
        {
            STRadHelper.Setup(dtpick, thePage);
        }

        protected static void SetupInternal(RadDatePicker dtpick, Page thePage, string skinPath, string skinImages)
        {
            STRadHelper.Setup(dtpick, thePage);
        }

        protected static void SetupInternal(RadTreeView tree, Page thePage)
        {
            ApplySkin(tree, thePage);
        }

        protected static void SetupInternal(RadEditor editor, Page thePage)
        {
            ApplySkin(editor, thePage);
        }

        protected static void SetupInternal(RadMenu menu, Page thePage)
        {
            ApplySkin(menu, thePage);
        }

        protected static void SetupInternal(RadPanelBar panelBar, Page thePage)
        {
            ApplySkin(panelBar, thePage);
        }

        protected static void SetupInternal(RadProgressArea progressArea, Page thePage)
        {
            ApplySkin(progressArea, thePage);
        }

        protected static void SetupInternal(RadComboBox comboBox, Page thePage)
        {
            ApplySkin(comboBox, thePage);
        }

        protected static void SetupInternal(RadWindowManager windowManager, Page thePage)
        {
            ApplySkin(windowManager, thePage);
        }

        protected static void SetupInternal(RadSplitter splitter, Page thePage)
        {
            ApplySkin(splitter, thePage);
        }

        protected static void SetupInternal(RadTabStrip tabStrip, RadMultiPage multiPage, Page thePage)
        {
            ApplySkin(tabStrip, thePage);
            ApplySkin(multiPage, thePage);
        }
    }
}
