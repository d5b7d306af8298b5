/*
 * Builds the rows of a checklist table. Each row holds a checkbox cell and a cell with a link that
 * opens in a new window and is labelled by a global resource string. The row's properties are read
 * when it is initialised, so they must be set before the row joins the page's control tree.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenbeRix.SystemAdmin.GettingStarted
{
    public class GettingStartedListItem : TableRow
    {
        public string TaskResourceID { get; set; }

        public int Index { get; set; }

        public string Name { get; set; }

        public bool Completed { get; set; }

        public string LinkHref { get; set; }

        private TableCell checkBoxCell;
        private TableCell labelCell;

        public CheckBox CheckBox;
        private HyperLink taskLabel;

        /// <summary>
        /// Needs the label built in CreateControls, so call it only after OnInit; it appends a CSS
        /// class that strikes the item through.
        /// </summary>
        public void MarkCompleted()
        {
            Completed = true;
            taskLabel.CssClass += " StrikenItem";
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            CreateControls();
        } 

        protected virtual void CreateControls()
        {
            CreateChildControls();

            checkBoxCell = new TableCell();
            labelCell = new TableCell();

            // Rows alternate styles by index: 0 and 2 get ListItem, 1 and 3 get ListItemAlt.
            this.CssClass = Index % 2 == 0 ? "ListItem" : "ListItemAlt";

            // The ID derives from Name, so two rows with the same Name get the same checkbox ID.
            CheckBox = new CheckBox()
            {
                ID = Name + "ListItemCheckbox",
                CssClass = "ListItemCheckbox",
                Text = string.Empty                
            };

            // The index is also rendered as an i attribute on the row.
            this.Attributes.Add("i", Index.ToString());

           

            checkBoxCell.CssClass = "CheckboxCell";
            checkBoxCell.Controls.Add(CheckBox);

            var taskResource = EvbeDex.Common.ResourceManager.GetGlobalResourceString(TaskResourceID);

            taskLabel = new HyperLink()
            {
                ID = Name + "ListItemLabel",
                CssClass = "ListItemLabel",
                Text = taskResource,
                NavigateUrl = LinkHref,
                Target = "_blank"
            };

            labelCell.Controls.Add(taskLabel);

            this.Controls.Add(checkBoxCell);
            this.Controls.Add(labelCell);

            
        }
    }

    public class GettingStartedList : Table
    {
        public GettingStartedList()
        {
            this.CssClass = "CheckboxList";
        }
    }
}
