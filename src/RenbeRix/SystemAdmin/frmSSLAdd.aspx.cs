/*
 * Declares the server controls of a form for adding an SSL entry. They are save and cancel
 * buttons, an update panel and settings container, an IP setting, numeric settings named for SMTP,
 * POP and IMAP, a type drop-down and a certificate file path. The class holds no logic of its own.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace RenbeRix.SystemAdmin
{
    public class frmSSLAdd
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.IPSetting txtIP;
        protected EvbeDex.HyperControls.NumberSetting txtSMTP;
        protected EvbeDex.HyperControls.NumberSetting txtPOP;
        protected EvbeDex.HyperControls.NumberSetting txtIMAP;
        protected EvbeDex.HyperControls.DropDownSetting drpType;
        protected EvbeDex.HyperControls.FilePathSetting txtCertificate;
	}
}
