using System;
using CYBERAKT.WebControls.Navigation; //ASP.NET Menu reference

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Summary description for VirtualMenuItem.
	/// </summary>
	public class VirtualMenuItem
	{
		private static int autonum = 1;
		public bool IsMenuBreakDark = false;
		protected string ItemDescription = string.Empty;
		protected string _Text = string.Empty;
		public string URL = string.Empty;
		public string ClientSideOnclick = string.Empty;
		public bool AddDarkMenuBreak = false;

		public VirtualMenuItem()
		{}
		/// <summary>
		/// This is for normal menuitem's.
		/// </summary>
		/// <param name="Text"></param>
		/// <param name="PointsTo"></param>
		public VirtualMenuItem(string Text, string PointsTo)
		{
			Init(Text, PointsTo, false, false);
		}
		/// <summary>
		/// This is if you want the item to point to a clientside location.
		/// </summary>
		/// <param name="Text"></param>
		/// <param name="PointsTo"></param>
		public VirtualMenuItem(string Text, string PointsTo, bool isClientSide)
		{
			Init(Text, PointsTo, isClientSide, false);
		}

		public VirtualMenuItem(string Text, string PointsTo, bool isClientSide, bool AddDarkMenuBreak)
		{
			Init(Text, PointsTo, isClientSide, AddDarkMenuBreak);
		}

		public void Init(string Text, string PointsTo, bool isClientSide, bool AddDarkMenuBreak)
		{
			this.Text = Text;
			if(isClientSide)
			{
				this.ClientSideOnclick = PointsTo;
			}
			else
			{
				this.URL = PointsTo;
			}
			this.AddDarkMenuBreak = AddDarkMenuBreak;
		}

		/// <summary>
		/// This is if you want a "MenuBreakDark"
		/// </summary>
		public static VirtualMenuItem MenuBreakDark
		{
			get
			{
				VirtualMenuItem temp = new VirtualMenuItem();
				temp.IsMenuBreakDark = true;
				return temp;
			}
		}

		public string Text
		{
			get{ return _Text; }
			set
			{
				_Text = value;
				this.ItemDescription = "i_" + value.Replace(" ","");
			}
		}

		/// <summary>
		/// This build for things not in an 
		/// ASP.NET Menu.
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="items"></param>
		public static void BuildMenu(System.Text.StringBuilder sb, System.Collections.ICollection items)
		{
			//MenuBreakDark items are IGNORED for this version: (the WindowPopup)
			foreach(VirtualMenuItem item in items)
			{
				if(!item.IsMenuBreakDark)
				{
					if(item.ClientSideOnclick.Length == 0)
					{
						sb.AppendFormat("<tr><td width=15>&nbsp;</td><td><a href='#' class='popupmenuitem' onClick=\"opener.window.top.location='{0}'; window.close(); return true;\">{1}</a></td></tr>", item.URL.Replace("'","%27"), item.Text);					
					}
					else
					{
						sb.AppendFormat("<tr><td width=15>&nbsp;</td><td><a href='#' class='popupmenuitem' onClick=\"{0}; window.close(); return true;\">{1}</a></td></tr>", item.ClientSideOnclick, item.Text);					
					}
				}
			}
		}

		public static int AutoIncNumber
		{
			get { return System.Threading.Interlocked.Increment(ref autonum); }
		}

		public static void BuildMenu(string MenuTitle, CYBERAKT.WebControls.Navigation.ASPnetMenu WinXPMenuIn, System.Collections.ICollection items)
		{
			WinXPMenuIn.TopGroup.CssClass = "mainmenu";
			MenuItem item = WinXPMenuIn.TopGroup.Items.Add();
			item.Label = MenuTitle;
			item.CssClass = "mainmenuitem";
			item.CssClassOver = "mainmenuitemover";
			MenuGroup subGroup = item.AddSubGroup();
			subGroup.ID = "g_" + MenuTitle.Replace(" ","");
			
			AddMenuBreak(subGroup);

			foreach(VirtualMenuItem vitem in items)
			{
				if(vitem.IsMenuBreakDark)
				{
					AddMenuBreakDark(subGroup);
				}
				else
				{
					MenuItem menuItem = subGroup.Items.Add();
					menuItem.ID = "i_aspnm" + AutoIncNumber.ToString().Replace("-","_");
					menuItem.Label = vitem.Text;
					if(vitem.ClientSideOnclick.Length == 0)
					{
						menuItem.ClientSideOnClick = "top.location='" + vitem.URL.Replace("'","%27") + "'";
					}
					else
					{
						menuItem.ClientSideOnClick = vitem.ClientSideOnclick;
					}
					if(vitem.AddDarkMenuBreak)
					{
						AddMenuBreakDark(subGroup);
					}
					else
					{
						AddMenuBreak(subGroup);
					}
				}
			}
		}

		#region menu functions
		/// <summary>
		/// Adds a menu break to the given menu group.
		/// </summary>
		protected static void AddMenuBreak(MenuGroup newGroup)
		{
			MENU_Functions.AddMenuBreak(newGroup);
		}

		protected static void AddMenuBreakDark(MenuGroup newGroup)
		{
			MENU_Functions.AddMenuBreakDark(newGroup);
		}
		#endregion
	}
}
