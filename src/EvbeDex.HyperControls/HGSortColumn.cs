/*
 * Renders a grid cell holding up and down arrow images that post back move commands for the row.
 * The row's DataField value is the key sent with each command, and the grid in HGGrid supplies the
 * client ID and the row count, so HGGrid must be assigned before RenderedString runs. The images
 * are built as standalone controls and written straight into an HTML string.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Text;
using System.Globalization;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    public class HGSortColumn: HGDataColumn
    {
        /// <summary>
        /// The url to the up image
        /// </summary>
        public string UpImageUrl { get; set; }

        /// <summary>
        /// The url to the down image
        /// </summary>
        public string DownImageUrl { get; set; }

        /// <summary>
        /// The clientid the moveup and movedown commands should be directed to.  If none is set, ID of the Image
        /// controls is used instead.
        /// </summary>
        public string TargetClientID { get; set; }

        #region Constructors ---
        /// <summary>
        /// Performs simple initialization
        /// </summary>
        public HGSortColumn()
        {

        }

        /// <summary>
        /// Set the DataField and HeaderText fields
        /// </summary>
        /// <param name="DataField"></param>
        /// <param name="HeaderText"></param>
        public HGSortColumn(string DataField, string HeaderText) : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
        }
        #endregion

        /// <summary>
        /// Returns cell topology
        /// </summary>
        /// <param name="dataItem"></param>
        /// <param name="gridname"></param>
        /// <param name="rowNum"></param>
        /// <returns></returns>
        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string retStr = string.Empty;
            string field = string.Empty;

            if (!string.IsNullOrEmpty(DataField))
            {
                // Without a DataField the key stays empty and the command carries nothing after
                // the comma.
                field = DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString);
            }

            Image img_up = new Image();
            img_up.ID = "moveup_" + rowNum;
            img_up.ImageUrl = UpImageUrl;
            img_up.AlternateText = ResourceManager.GetGlobalResourceString("@Up");
            img_up.ImageAlign = ImageAlign.AbsMiddle;
            img_up.BorderStyle = BorderStyle.None;
            // When TargetClientID is set it replaces the image ID as the postback event target, so
            // every row's commands go to that one control.
            string upClientID = img_up.ID;
            if (!string.IsNullOrEmpty(this.TargetClientID))
            {
                upClientID = this.TargetClientID;
            }
            img_up.Attributes["style"] = "cursor: pointer;";
            // The event argument has the form gridClientID_moveup,key, with the key escaped by
            // JavaScriptStringEncode for use inside a JavaScript string literal.
            img_up.Attributes["onClick"] = "__doPostBack('" + upClientID + "', '" + this.HGGrid.ClientID + "_moveup," + HttpUtility.JavaScriptStringEncode(field) + "');";

            Image img_down = new Image();
            img_down.ID = "movedown_" + rowNum;
            img_down.ImageUrl = DownImageUrl;
            img_down.AlternateText = ResourceManager.GetGlobalResourceString("@Down");
            img_down.ImageAlign = ImageAlign.AbsMiddle;
            img_down.BorderStyle = BorderStyle.None;
            string downClientID = img_down.ID;
            if (!string.IsNullOrEmpty(this.TargetClientID))
            {
                downClientID = this.TargetClientID;
            }
            img_down.Attributes["style"] = "cursor: pointer;";
            img_down.Attributes["onClick"] = "__doPostBack('" + downClientID + "', '" + this.HGGrid.ClientID + "_movedown," + HttpUtility.JavaScriptStringEncode(field) + "');";

            StringBuilder sb = new StringBuilder();
            HtmlTextWriter hw = new HtmlTextWriter(new System.IO.StringWriter(sb, CultureInfo.InvariantCulture)); 
            // The first row gets no up arrow and the last no down arrow: with RowCount 3, row 0
            // shows only down, row 1 both and row 2 only up.
            if (rowNum > 0)
            {
                img_up.RenderControl(hw);
            }

            if (rowNum < this.HGGrid.RowCount - 1)
            {
                img_down.RenderControl(hw);
            }

            retStr = sb.ToString();

            // A single-row grid renders neither image, so the cell falls back to a dash when
            // DashOnEmpty is set; this path uses a literal dash rather than DashString.
            if (string.IsNullOrEmpty(retStr) && DashOnEmpty)
            {
                retStr = "-";
            }

            return retStr;
        }
    }
}
