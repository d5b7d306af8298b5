using System.Web.UI;
using EvbeDex.Web.Controls;
using RenbeRix.UserControls;
using RenbeRix.Main;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Skinning;

namespace RenbeRix.Main
{
    public partial class frmUploadStoredFile
    {
    }
}
