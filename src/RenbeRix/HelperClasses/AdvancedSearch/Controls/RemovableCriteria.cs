using System;
using System.Web.UI.WebControls;
using EvbeDex.Web.Controls;

namespace RenbeRix.HelperClasses.AdvancedSearch.Controls
{
    /// <summary>
    ///     Represents a search criteria control that has a remove button allowing it to be removed.
    /// </summary>
    public class RemovableCriteria : SearchCriteriaBase
    {
        /// <summary>
        /// Gets or sets the value that is represented by the control
        /// </summary>
        public override string Value { get { return TextBox.Text; } set { TextBox.Text = value; } }

        /// <summary>
        /// Called to also raise the event for bubbling to the parent
        /// </summary>
        /// <param name="e">The event args used to bubble the event</param>
        private void InvokeCriteriaRemoved(EventArgs e)
        {
            // Raises a "remove" command with no argument up the control tree; the parent handling
            // the bubble must tell rows apart by the sender, not by the event args.
            RaiseBubbleEvent(this, new CommandEventArgs("remove", null));
        }

        /// <summary>
        /// Creates all child controls
        /// </summary>
        protected override void CreateControls()
        {
            base.CreateControls();

            // The button ID comes from this control's ID, so the ID must be set before child
            // controls are created, or sibling rows would share a button ID.
            var removeButton = new ButtonBarImageIcon
                                        {
                                            CssClass = "RemoveButton",
                                            ID = ID + "RemoveButton" 
                                        };

            removeButton.Click += (sender, args) =>
                                      {
                                          InvokeCriteriaRemoved(args);
                                      };

            // Inserted at index zero so the remove button renders ahead of the label and input
            // from the base class.
            OuterContainer.Controls.AddAt(0, removeButton);
            OuterContainer.Attributes["class"] += " Removable";
        }
    }
}
