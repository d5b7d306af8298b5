/*
 * Holds the custom-header admin form's controls: save and cancel buttons, header and value text
 * fields, and a weight number.
 */
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;

namespace RenbeRix.SystemAdmin
{
    public class frmCustomHeader
    {
        protected ButtonBarIcon SaveTextImageButton;
        protected ButtonBarIcon CancelTextImageButton;
        protected TextSetting txtHeader;
        protected TextSetting txtValue;
        protected NumberSetting txtWeight;
    }
}
