using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RenbeRix.HelperClasses.AdvancedSearch.Controls
{
    /// <summary>
    ///     Represents a search criteria control that can be removed via a remove button and has a dropdown with various values
    /// </summary>
    public class RemovableDropdownCriteria : RemovableCriteria
    {
        /// <summary>
        /// Drop down list used in the creterion.
        /// </summary>
        readonly DropDownList _dropDownList = new DropDownList();

        /// <summary>
        /// Initializes a new instance of the RemovableDropdownCriteria class.
        /// </summary>
        public RemovableDropdownCriteria()
        {
            ListItems = new List<ListItem>();
        }

        /// <summary>
        ///     Gets or sets the value that is represented by the control
        /// </summary>
        public override string Value
        {
            // Reads the selected value of the dropdown; the text box from the base class is no
            // longer part of this control.
            get
            {
                return _dropDownList.SelectedValue;
            }
            set
            {
                _dropDownList.SelectedValue = value;
            }
        }

        /// <summary>
        ///     Gets the list items that make up the dropdown list
        /// </summary>
        public List<ListItem> ListItems { get; private set; }


        /// <summary>
        /// Creates all child controls
        /// </summary>
        protected override void CreateControls()
        {
            base.CreateControls();
            // Takes the base text box out of the container so only the dropdown carries the value;
            // the items are cast to Control before removal.
            OuterContainer.Controls.OfType<TextBox>().Cast<Control>().ToList().Each(tb => OuterContainer.Controls.Remove(tb));
            // Items are copied in only when the controls are created, so later changes to
            // ListItems do not reach an already built dropdown.
            _dropDownList.Items.AddRange(ListItems.ToArray());
            _dropDownList.ID = ID + "DropDown";
            // Points every label at the dropdown, since the text box it was tied to is gone.
            OuterContainer.Controls.OfType<Label>().Each(l => l.AssociatedControlID = _dropDownList.ID);
            OuterContainer.Controls.Add(_dropDownList);
        }
    }
}
