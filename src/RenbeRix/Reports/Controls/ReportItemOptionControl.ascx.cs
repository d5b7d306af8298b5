/*
 * Holds one dropdown of option sets and tracks which entries are checked. Items must be filled
 * before OnInit, which calls Create to turn each set into checkbox MenuItems under a single root
 * item of a MenuBar; CreateMenu builds the same structure as HyperMenuItems on an inline menu.
 * Each entry's Value is the set's Variable, "=" and the option value, which SelectValue matches
 * and GetValues splits. Single-select sets share a check group made from the client ID and the set
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using EvbeDex.ReportEngine;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.WebControls;

namespace RenbeRix.Reports.Controls
{
    /// <summary>
    /// Allows for options to be added to a menu, track those menu items, and display them as a drop down menu
    /// to a user.
    /// </summary>
    public class ReportItemOptionControl : Control, INamingContainer
    {
        /// <summary>
        /// Entries built by CreateMenu; SelectValue checks these, but GetValues does not read them.
        /// </summary>
        private readonly List<HyperMenuItem> AllControls;
        private readonly HyperInlineMenu SelectionControl;
        /// <summary>
        /// Entries built by Create; GetValues reads checked values only from these.
        /// </summary>
        private readonly List<MenuItem> menuControls;
        private readonly MenuBar reportMenu;
        private readonly MenuItem rootMenuItem;
        /// <summary>
        /// Create reads these sets once, during OnInit.
        /// </summary>
        public List<ReportItemOptionControlValueSets> Items;

        public ReportItemOptionControl(Report rpt)
        {
            AllControls = new List<HyperMenuItem>();
            SelectionControl = new HyperInlineMenu() { ID = "S", CssClass = "dropmenu buttonbar clearfix", UseOffsetPosition = true };

            menuControls = new List<MenuItem>();
            reportMenu = new MenuBar() { ID = "reportMenu", Mode = MenuBar.Modes.Light };
            rootMenuItem = new MenuItem();
            Items = new List<ReportItemOptionControlValueSets>();

            TheReport = rpt;
        }

        public Report TheReport { get; set; }

        /// <summary>
        /// Gets or sets the initial display state
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the zindex position to use for the menu
        /// </summary>
        public int ZIndex
        {
            get
            {
                return SelectionControl.zIndex;
            }
            set
            {
                SelectionControl.zIndex = value;
            }
        }

        /// <summary>
        /// Sets up relationship between controls
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Controls.Add(reportMenu);
            Create();
        }

        /// <summary>
        /// Selects a value within the control - used to pre-select option within the report.
        /// </summary>
        /// <param name="groupname"></param>
        /// <param name="value"></param>
        public void SelectValue(string groupname, string value)
        {
            // Matches the whole "group=value" string, so SelectValue("SortBy", "Name") checks the
            // entry whose Value is "SortBy=Name"; it only ever checks, never unchecks.
            foreach (HyperMenuItem item in AllControls)
            {
                if (item.Value.EqualsInvariant(groupname + "=" + value))
                    item.Checked = true;
            }

            foreach (MenuItem item in menuControls)
            {
                if (item.Value.EqualsInvariant(groupname + "=" + value))
                    item.Checked = true;
            }
        }

        /// <summary>
        /// Gets the report vars for a group as defined within the control
        /// </summary>
        /// <param name="groupname"></param>
        /// <returns></returns>
        public string[] GetValues(string groupname)
        {
            string stringStart = groupname + "=";
            // Returns the text after "groupname=" for each checked entry that has text there: for
            // "SortOrder", a checked "SortOrder=Ascending" yields "Ascending" and "SortOrder=" is
            // skipped. The equals sign stops "Sort" from matching "SortOrder" entries.
            return menuControls.Where(c => c.Value.StartsWithInvariant(stringStart) && c.Value.Length > stringStart.Length && c.Checked).Select(c => c.Value.Substring(stringStart.Length)).ToArray();
        }

        /// <summary>
        /// Creates the controls within the hyper control
        /// </summary>
        public void Create()
        {
            // counter numbers entries across all sets so MI IDs stay distinct; grpCounter is the
            // set index used for separators, submenu IDs and check groups.
            int counter = 0;
            int grpCounter = 0;

            rootMenuItem.Text = Text;
            foreach (ReportItemOptionControlValueSets set in Items)
            {
                if (grpCounter > 0 && !set.NoSeparatorBefore)
                    rootMenuItem.Items.Add(new MenuItem() { Mode = MenuItem.Modes.Separator });

                MenuItemCollection itms = rootMenuItem.Items;
                // ShowAsSubMenu puts the set's entries under a child item labelled MenuText
                // instead of directly under the root.
                if (set.ShowAsSubMenu)
                {
                    MenuItem smi = new MenuItem() { ID = "SMI" + grpCounter, Text = set.MenuText, Mode = MenuItem.Modes.Standard };
                    rootMenuItem.Items.Add(smi);
                    itms = smi.Items;
                }

                foreach (ReportItemOptionControlValue itm in set.Items)
                {
                    // Single-select sets share the check group ClientID plus the set index;
                    // multi-select sets get an empty group.
                    MenuItem mi = new MenuItem() { ID = "MI" + counter, Text = itm.Text ?? itm.Value, Mode = MenuItem.Modes.CheckBox, Checkgroup = set.AllowMultipleSelection ? "" : ClientID + grpCounter, Value = set.Variable + "=" + itm.Value };
                    itms.Add(mi);
                    menuControls.Add(mi);
                    counter++;
                }

                grpCounter++;
            }

            // The root item is attached to the MenuBar only after all sets are built.
            reportMenu.Items.Add(rootMenuItem);
        }

        public void CreateMenu()
        {
            int counter = 0;
            int grpCounter = 0;

            SelectionControl.Text = Text;
            
            foreach (ReportItemOptionControlValueSets set in Items)
            {
                if (grpCounter > 0 && !set.NoSeparatorBefore)
                    SelectionControl.Items.Add(new HyperMenuItem() { IsSeperator = true });

                HyperMenuItemCollection itms = SelectionControl.Items;
                if (set.ShowAsSubMenu)
                {
                    HyperMenuItem smi = new HyperMenuItem() { ID = "SMI" + grpCounter, Text = set.MenuText, Checkable = false, ClientSideCommand = "return false;" };
                    SelectionControl.Items.Add(smi);
                    itms = smi.Items;
                }

                foreach (ReportItemOptionControlValue itm in set.Items)
                {
                    HyperMenuItem mi = new HyperMenuItem() { ID = "MI" + counter, Text = itm.Text ?? itm.Value, Checkable = true, Checkgroup = set.AllowMultipleSelection ? "" : ClientID + grpCounter, Value = set.Variable + "=" + itm.Value };
                    mi.ClientSideCommand = String.Format("event.doNotCloseMenu = true; return false;");
                    itms.Add(mi);
                    AllControls.Add(mi);
                    counter++;
                }

                grpCounter++;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // When the inline selection control is hidden, nothing is rendered, including the
            // MenuBar.
            if (!SelectionControl.Visible)
                return;

            base.RenderChildren(writer);
        }
    }
}
