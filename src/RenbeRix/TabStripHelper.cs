namespace RenbeRix
{
	using ComponentArt.Web.UI;


	/// <summary>
	/// This class provides methods to work with the ComponentArt TabStrip Navigation control...  For more information, 
	/// please see http://www.componentart.com/navigation/tabstrip
	/// </summary>
	public sealed class TabStripHelper
	{
		private TabStripHelper()
		{
			//
			// Empty constructor...  This class is static
			//
		}

		/// <summary>
		/// This method sets default values and properties for TabStripControl   TabStripControl needs to be decalared under Codebehind like this:
		/// 
		/// 1) in .aspx file:  TabStripControl runat="server"
		/// 2) In .aspx.cs file: protected ComponentArt.Web.UI.TabStrip TabStripControl;
		/// </summary>
		/// <param name="TabStripControl"></param>
		public static void SetupTabStrip(TabStrip TabStripControl) 
		{
			//
			// Set options that apply to the main portion of the TabStrip
			//
			TabStripControl.ImagesBaseUrl = EvbeDex.Web.WebPath.ImagesPath(HelperClasses.SkinHelper.GetTheme()) + "TabStrip";
			TabStripControl.CssClass = "TabTopGroup";
			
			// These look ids must match the LookId values of the ItemLooks added below, or the
			// tabs get no styling.
			TabStripControl.DefaultItemLookId = "DefaultTabLook";
			TabStripControl.DefaultSelectedItemLookId = "SelectedTabLook";
			TabStripControl.DefaultDisabledItemLookId = "DisabledTabLook";
			TabStripControl.DefaultGroupTabSpacing = new System.Web.UI.WebControls.Unit(0);
			// Auto lets the control pick its rendering level from the requesting browser.
			TabStripControl.ClientTarget = ClientTargetLevel.Auto;
			
			//
			// First clear out the ItemLooks provided by ComponentArt.  We will add our own below
			//
			TabStripControl.ItemLooks.Clear();

			//
			// Define the ItemLook for the default (unselected and unselected) look.  This is the top tab
			//
			ItemLook defaultTabLook = new ItemLook();

			defaultTabLook.LookId = "DefaultTabLook";
			defaultTabLook.CssClass = "DefaultTab";
			defaultTabLook.HoverCssClass = "DefaultTabHover";
			// Icon file names are relative to ImagesBaseUrl, so each skin must supply these images
			// under Images/TabStrip.
			defaultTabLook.HoverLeftIconUrl = "hover_tab_left_icon.gif";
			defaultTabLook.HoverRightIconUrl = "hover_tab_right_icon.gif";
			defaultTabLook.LabelPaddingBottom = new System.Web.UI.WebControls.Unit(3);
			defaultTabLook.LabelPaddingLeft = new System.Web.UI.WebControls.Unit(10);
			defaultTabLook.LabelPaddingRight = new System.Web.UI.WebControls.Unit(10);
			defaultTabLook.LabelPaddingTop = new System.Web.UI.WebControls.Unit(3);
			// Icon heights of 19 should match the image files; the 5 pixel widths frame the label
			// on each side.
			defaultTabLook.LeftIconHeight = new System.Web.UI.WebControls.Unit(19);
			defaultTabLook.LeftIconUrl = "tab_left_icon.gif";
			defaultTabLook.LeftIconWidth = new System.Web.UI.WebControls.Unit(5);
			defaultTabLook.RightIconHeight = new System.Web.UI.WebControls.Unit(19);
			defaultTabLook.RightIconUrl = "tab_right_icon.gif";
			defaultTabLook.RightIconWidth = new System.Web.UI.WebControls.Unit(5);

			//
			// Add default ItemLook to the TabStrip
			//
			TabStripControl.ItemLooks.Add(defaultTabLook);

			//
			// Define the ItemLook for the selected tab...
			//
			ItemLook selectedTabLook = new ItemLook();

			// The selected look has no hover classes or hover icons, so hovering over the current
			// tab changes nothing.
			selectedTabLook.LookId = "SelectedTabLook";
			selectedTabLook.CssClass = "SelectedTab";
			selectedTabLook.LabelPaddingBottom = new System.Web.UI.WebControls.Unit(3);
			selectedTabLook.LabelPaddingLeft = new System.Web.UI.WebControls.Unit(10);
			selectedTabLook.LabelPaddingRight = new System.Web.UI.WebControls.Unit(10);
			selectedTabLook.LabelPaddingTop = new System.Web.UI.WebControls.Unit(3);
			selectedTabLook.LeftIconHeight = new System.Web.UI.WebControls.Unit(19);
			selectedTabLook.LeftIconUrl = "selected_tab_left_icon.gif";
			selectedTabLook.LeftIconWidth = new System.Web.UI.WebControls.Unit(5);
			selectedTabLook.RightIconHeight = new System.Web.UI.WebControls.Unit(19);
			selectedTabLook.RightIconUrl = "selected_tab_right_icon.gif";
			selectedTabLook.RightIconWidth = new System.Web.UI.WebControls.Unit(5);

			//
			// Add selected tab ItemLook to the TabStrip
			TabStripControl.ItemLooks.Add(selectedTabLook);

			//
			// Define the ItemLook for disabled tabs...
			//
			ItemLook disabledTabLook = new ItemLook();

			// Disabled tabs reuse the default tab images and differ only by the DisabledTab CSS
			// class.
			disabledTabLook.LookId = "DisabledTabLook";
			disabledTabLook.CssClass = "DisabledTab";
			disabledTabLook.LabelPaddingBottom = new System.Web.UI.WebControls.Unit(3);
			disabledTabLook.LabelPaddingLeft = new System.Web.UI.WebControls.Unit(10);
			disabledTabLook.LabelPaddingRight = new System.Web.UI.WebControls.Unit(10);
			disabledTabLook.LabelPaddingTop = new System.Web.UI.WebControls.Unit(3);
			disabledTabLook.LeftIconHeight = new System.Web.UI.WebControls.Unit(19);
			disabledTabLook.LeftIconUrl = "tab_left_icon.gif";
			disabledTabLook.LeftIconWidth = new System.Web.UI.WebControls.Unit(5);
			disabledTabLook.RightIconHeight = new System.Web.UI.WebControls.Unit(19);
			disabledTabLook.RightIconUrl = "tab_right_icon.gif";
			disabledTabLook.RightIconWidth = new System.Web.UI.WebControls.Unit(5);
			
			//
			// Add disabed tab ItemLook to the TabStrip
			TabStripControl.ItemLooks.Add(disabledTabLook);
		}

		/// <summary>
		/// Removes all tabs from TabStrip
		/// </summary>
		/// <param name="TabStripControl"></param>
		public static void ClearTabs(TabStrip TabStripControl) 
		{
			// Only tabs are removed; the ItemLooks set by SetupTabStrip remain in place.
			TabStripControl.Tabs.Clear();
		}

		/// <summary>
		/// This method adds tab  to tab strip...
		/// </summary>
		/// <param name="TabStripControl"></param>
		/// <param name="name">Name of tab that will get displayed on the tab strip</param>
		/// <param name="pageViewID">A multi page view is defined within this file with the associated pageViewID</param>
		public static void AddTab(TabStrip TabStripControl, string name, string pageViewID)
		{
			//
			// Create a new tab and insert it in the TabStrip
			//
			int newTabIndex = TabStripControl.Tabs.Add(new TabStripTab());
			TabStripControl.Tabs[newTabIndex].Text = name;
			// The PageViewId must name a page view on the same page for the tab to switch views.
			TabStripControl.Tabs[newTabIndex].PageViewId = pageViewID;
			TabStripControl.Tabs[newTabIndex].DefaultSubGroupTabSpacing = new System.Web.UI.WebControls.Unit(1);
			TabStripControl.Tabs[newTabIndex].SubGroupTabSpacing = new System.Web.UI.WebControls.Unit(1);
		}

	}
}
