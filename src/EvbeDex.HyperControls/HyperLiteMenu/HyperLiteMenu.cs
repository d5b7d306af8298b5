using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using System.Web.Script.Serialization;

namespace EvbeDex.HyperControls.HyperLiteMenu
{
	/// <summary>
	/// ASP.NET server control that emits Javascript positioning for non-table-based menu system
	/// </summary>
	[
	ParseChildren(true),

	PersistChildren(false),

	// Provide a title to display in the Visual Studio Toolbox.
	ToolboxData("<{0}:HyperMenu runat=server></{0}:HyperMenu>"),

	// Specify the name of the toolbox bitmap.
	ToolboxBitmap(typeof(System.Web.UI.WebControls.Image))
    ]
	public class HyperLiteMenu : Control, IPostBackEventHandler, INamingContainer
	{
		#region Declarations

		private HyperMenuItemCollection items;

		/// <summary>
		/// Event that is triggered when a menu item is clicked
		/// </summary>
        public event MenuClickedEventHandler Clicked;
		
		/// <summary>
		/// Collection of menu items in the menu
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),

		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public HyperMenuItemCollection Items
		{
			get {return items;}
		}

        /// <summary>
        /// Number to start the z-indexes with - this should be higher than any z-indexes on the page
        /// </summary>
        public int zIndex { get; set; }

        /// <summary>
        /// All the options for this control
        /// </summary>
        public HyperMenuOptions Options { get; set; }

        public string CssClass { get; set; }

		#endregion

        /// <summary>
        /// Add css file references to the page
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            HyperController.RegisterCSSFile(Page, "HyperMenu");
        }

		/// <summary>
		/// Standard constructor
		/// </summary>
        public HyperLiteMenu()
			:base()
		{
			items = new HyperMenuItemCollection(this);
            Options = new HyperMenuOptions();
            CssClass = "hmMenuBar";
            zIndex = 800;
		}

        /// <summary>
        /// All the options for this control as a json object
        /// </summary>
        private string OptionsString 
        {
            get
            {
                items.BuildFunctionMap(Options.FunctionMap);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                return serializer.Serialize(Options);
            }
        }

        #region Overrides

        /// <summary>
        /// Renders this control to the output parameter specified.
        /// </summary>
        /// <param name="writer">The HTML writer to write out to</param>
        protected override void Render(HtmlTextWriter writer)
        {
            Page.ClientScript.GetPostBackEventReference(this, String.Empty);
            
            ClientScriptProxy.Current.RegisterStartupScript(
                this, this.GetType(), this.ClientID, string.Format("$(function() {{ $('#{0}').hyperLiteMenu({1}); }});\r\n", 
                this.ClientID, OptionsString), true);

            writer.WriteLine("<div id='{0}' class='{1}{3}'><a class='boxicon' href='#'></a><ul class='hmMenu {1} {2} hmList hmLite' name='{4}' style='z-index:{5};display:none;'>",
                this.ClientID, this.CssClass, "hmSub " , (Options.DropShadows && Options.IsContextMenu) ? " " : "", this.UniqueID, this.zIndex); 
            writer.Indent++;
            this.items.Render(writer, this.zIndex);
            writer.Indent--;
            writer.WriteLine("</ul>");
            writer.WriteLine("</div>");
        }

        #endregion

        /// <summary>
        /// Finds a menu item by its name
        /// </summary>
        /// <param name="menuName"></param>
        /// <returns></returns>
        public HyperMenuItem FindMenuItemFromName(string menuName)
        {
            this.CreateChildControls();
            return this.Items.FindMenuItemByName(menuName);
        }

        /// <summary>
		/// Raise the <see cref="Clicked"/> event.
		/// </summary>
		/// <param name="e">An <see cref="MenuClickedEventArgs"/> that contains the event data.</param>
        protected virtual void OnClicked(MenuClickedEventArgs e)
        {
            if (Clicked != null)
            {
                Clicked(this, e);
            }
        }


        /// <summary>
        /// Handles the Post-backs from the events
        /// </summary>
        /// <param name="eventArgument"></param>
        public void RaisePostBackEvent(string eventArgument)
        {
            HyperMenuItem clicked = this.FindMenuItemFromName(eventArgument);
            this.OnClicked(new MenuClickedEventArgs(clicked));
        }
	}
}

namespace EvbeDex.HyperControls
{
    public class MenuClickedEventArgs : EventArgs
    {
        /// <summary>
        /// The menu item that was clicked
        /// </summary>
        public HyperMenuItem ClickedItem { get; private set; }

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="clickedItem">The item that was clicked</param>
        public MenuClickedEventArgs(HyperMenuItem clickedItem)
        {
            this.ClickedItem = clickedItem;
        }
    
    }
}
