/*
 * Holds the SSL admin page's controls: add, edit and delete buttons, a context menu, an update
 * panel and a grid.
 */
using System.Web.UI;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;

namespace RenbeRix.SystemAdmin
{
    public class frmSSL
    {
        protected ButtonBarIcon AddTextImageButton;
        protected ButtonBarEditIcon btnEdit;
        protected ButtonBarDeleteIcon btnDelete;
        protected HyperContextMenu HyperContextMenu1;
        protected UpdatePanel UpdatePanel1;
        protected HyperGrid HyperGrid1;
    }

}
