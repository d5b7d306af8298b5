/*
 * Lists the domain's subscriber field definitions in a grid and deletes the checked ones.
 * FieldsGrid_RegenerateGrid rebuilds the columns, reloads the definitions from RemoteWrapper and
 * updates the item count in the secondary title. It runs on first load, on the grid's regenerate
 * event, on the refresh link and after each delete. Double-clicking a row opens the single-field
 * editor for that row's ID.
 */
using System;
using System.Linq;
using System.Web.UI;
using EvbeDex.HyperControls;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;

namespace RenbeRix.DomainAdmin
{
    public class frmListSubscriberFields : CustomPage
    {
        protected MenuBar menuSubscriberFields;
        protected MenuItem btnNew;
        protected MenuItem btnEdit;
        protected MenuItem btnDelete;
        protected MenuContext contextSubscriberFields;
        protected UpdatePanel GridPanel;
        protected HyperGrid FieldsGrid;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            btnDelete.Click += new EventHandler(DeleteIcon_Click);
            FieldsGrid.RegenerateGrid += new HyperGrid.RegenerateGridEventHandler(FieldsGrid_RegenerateGrid);
            lnkRefresh.Click += new EventHandler(FieldsGrid_RegenerateGrid);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SubscriberFields;
            // Ties the grid's selection to the Edit and Delete menu items.
            contextSubscriberFields.CreateContext(FieldsGrid, btnEdit, btnDelete);
            if (!IsPostBack)
            {
                FieldsGrid_RegenerateGrid(sender, e);
            }
        }

        private void FieldsGrid_RegenerateGrid(object sender, EventArgs args)
        {
            // The URL column must stay first because the next line picks the double-click column
            // by index 0. Its {0} is filled from the row's ID, for example id=5 opens
            // frmListSubscriberField.aspx?id=5.
            FieldsGrid.Columns = new System.Collections.Generic.List<HGDataColumn>() { new HGUrlColumn("ID", VPath + "DomainAdmin/frmListSubscriberField.aspx?id={0}"), new HGCheckBoxColumn("ID"), new HGDataColumn("Name", GlobalStrings.Name) { HtmlEncode = true } };

            FieldsGrid.DoubleClickUrlColumn = FieldsGrid.Columns[0] as HGUrlColumn;
            FieldsGrid.DoubleClickCallback = "DoubleClick";

            var subscriberFields = RemoteWrapper.GetMailListSubscriberFieldDefinitions(Global.CurrentUser).ToList();
            FieldsGrid.QuickBind(subscriberFields);
            SetSecondaryTitleToItemCount(subscriberFields.Count);
        }

        private void DeleteIcon_Click(object sender, EventArgs e)
        {
            // Removes every checked ID in one call, then rebinds so deleted rows disappear and the
            // count is recalculated.
            RemoteWrapper.DeleteMailListSubscriberFieldDefinition(Global.CurrentUser, FieldsGrid.CheckedRowIntegers);

            FieldsGrid_RegenerateGrid(sender, e);
        }
    }
}
