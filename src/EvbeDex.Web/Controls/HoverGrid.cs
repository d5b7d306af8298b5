using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// A data grid whose rows light up under the mouse.
    /// </summary>
    [ToolboxData("<{0}:HoverGrid runat=server></{0}:HoverGrid>")]
    public class HoverGrid : DataGrid
    {
        public HoverGrid()
        {
            CssClass = "HoverGrid";
            AutoGenerateColumns = false;
        }

        protected override void OnItemCreated(DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.SelectedItem)
            {
                e.Item.Attributes["onmouseover"] = "this.className+=' hover';";
                e.Item.Attributes["onmouseout"] = "this.className=this.className.replace(' hover','');";
            }
            base.OnItemCreated(e);
        }
    }
}
