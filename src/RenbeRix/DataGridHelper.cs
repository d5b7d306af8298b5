/*
 * Styles DataGrid rows from ItemCreated events. Both wrappers call ItemCreated, differing only in
 * the default pager class. A CSS class already set on the row takes precedence over the built-in
 * defaults.
 */
using System.Web.UI.WebControls;

namespace RenbeRix
{
	/// <summary>
	/// Summary description for DataGridHelper.
	/// </summary>
	public class DataGridHelper
	{
		#region CSS APPLIER FUNCTIONS
		public static void ItemCreatedOuter(object sender, DataGridItemEventArgs e)
		{
			ItemCreated(sender, e, false);
		}

		public static void ItemCreatedInner(object sender, DataGridItemEventArgs e)
		{
			ItemCreated(sender, e, true);
		}

		/// <summary>
		/// Expects the row to hold at least one cell, since Controls[0] is read unconditionally.
		/// The first cell's parent is the row, so a CssClass set on the row becomes the class for
		/// every case below.
		/// </summary>
		public static void ItemCreated(object sender, DataGridItemEventArgs e, bool inner)
		{
			TableCell cell = (TableCell)e.Item.Controls[0];

			string cssClass = string.Empty;
			if(cell.Parent is WebControl)
				cssClass = ((WebControl)cell.Parent).CssClass;
			switch(e.Item.ItemType)
			{
				// Only LinkButtons in the first cell, which are the page links, get the class; the
				// pager cell itself keeps its own class.
				case ListItemType.Pager :
					if(cssClass.Length == 0)
						cssClass = (inner) ? "pager" : "pagerouter";
					foreach(object c in cell.Controls)
					{
						if(c is LinkButton)
							((LinkButton)c).CssClass = (string)cssClass;
					}
					break;
				// Header, footer, item and alternating rows share one pattern: every cell and
				// every WebControl inside it gets the class. Other row types, such as selected or
				// edit items, are left unchanged.
				case ListItemType.Footer :
					if(cssClass.Length == 0)
						cssClass = "datagridfooter";
					foreach(TableCell c in e.Item.Controls)
					{
						c.CssClass = cssClass;
						foreach(object ca in c.Controls)
						{
							if(ca is WebControl)
								((WebControl)ca).CssClass = (string)cssClass;
						}
					}
					break;
				case ListItemType.Header :
					if(cssClass.Length == 0)
						cssClass = "datagridheader";
					foreach(TableCell c in e.Item.Controls)
					{
						c.CssClass = cssClass;
						foreach(object ca in c.Controls)
						{
							if(ca is WebControl)
								((WebControl)ca).CssClass = (string)cssClass;
						}
					}
					break;
				case ListItemType.AlternatingItem :
					if(cssClass.Length == 0)
						cssClass = "datagridaltitem";
					foreach(TableCell c in e.Item.Controls)
					{
						c.CssClass = cssClass;
						foreach(object ca in c.Controls)
						{
							if(ca is WebControl)
								((WebControl)ca).CssClass = (string)cssClass;
						}
					}
					break;
				case ListItemType.Item :
					if(cssClass.Length == 0)
						cssClass = "datagriditem";
					foreach(TableCell c in e.Item.Controls)
					{
						c.CssClass = cssClass;
						foreach(object ca in c.Controls)
						{
							if(ca is WebControl)
								((WebControl)ca).CssClass = (string)cssClass;
						}
					}
					break;
				default:
					break;
			}
		}
		#endregion
	}
}
