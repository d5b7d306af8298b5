/*
 * Builds sidebar boxes for the skin. Shared helpers wrap box content in a titled pair of nested
 * tables. One control shows a licensing notice on system admin pages, and another shows release
 * announcements taken from the cached RSS items. Both controls build their HTML in a StringBuilder
 * inside a try block with an empty catch, so an exception drops the box rather than the page, and
 * whatever was already appended is still written. Resource lookups go through
 * SidebarCommon.GlobalString, with a key prefix for each control.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using EvbeDex.Common.RSS;
using ComponentArt.Web.UI;
using EvbeDex.Web.Controls;
using Nevron.NChartServer;
using Nevron.NChart;
using Nevron.Utility;
using RenbeRix.HelperClasses;

namespace RenbeRix.Skins._controls
{
	public class SidebarCommon
	{
		/// <summary>
		/// Walks up the Parent chain until it finds a CustomPage ancestor. Only ancestors are
		/// tested, so passing a CustomPage itself returns null, as does a control that has no
		/// CustomPage above it.
		/// </summary>
		public static CustomPage GetParentPage(System.Web.UI.Control c)
		{
			CustomPage p = null;
			while (!(c is CustomPage) && c != null)
			{
				c = c.Parent;
				if (c is CustomPage) p = (CustomPage) c;
			}
			return p;
		}

		public static string GlobalString(string ID)
		{
			return EvbeDex.Common.ResourceManager.GetGlobalResourceString(ID);
		} 
		
		/// <summary>
		/// The private constructor means the class is only used through its static members.
		/// </summary>
		private SidebarCommon()
		{
		}

		/// <summary>
		/// Gets the pre-text
		/// </summary>
		public static string GetPreText(string Title)
		{
			// Opens an outer box table with the title in its header row and leaves an inner cell
			// open. Each call must be paired with GetPostText, which closes exactly these two
			// tables. The title is inserted as given and is not HTML-encoded.
			return string.Format(@"<table cellpadding=0 cellspacing=0 class=lbgroup><tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr><tr><td class=lbgroup colspan=3><table class=lbitem cellpadding=2 cellspacing=0 width=100%><tr><td class=lbitem>", Title);
		}

		/// <summary>
		/// Gets the hilite-pre-text
		/// </summary>
		public static string GetPreTextHilite(string Title)
		{
			// Uses the same structure as GetPreText but with the hilite classes, so it is also
			// closed by GetPostText.
			return string.Format(@"<table cellpadding=0 cellspacing=0 class=lbgrouphilite><tr><th class=lbgroupl>&nbsp;</th><th class=lbgroup>{0}</th><th class=lbgroupr>&nbsp;</th></tr><tr><td class=lbgrouphilite colspan=3><table class=lbitemhilite cellpadding=2 cellspacing=0 width=100%><tr><td class=lbitemhilite>", Title);
		}

		/// <summary>
		/// Gets the post-text
		/// </summary>
		public static string GetPostText()
		{
			return "</td></tr></table></td></tr></table>";
		}
	}
	
	public class SidebarFreeVersion : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// Resource keys get the "Skins._controls.SidebarFreeVersion_" prefix, so "Header" is
		/// looked up as "Skins._controls.SidebarFreeVersion_Header".
		/// </summary>
		protected string PageString(string ID) { return SidebarCommon.GlobalString("Skins._controls.SidebarFreeVersion_" + ID); }
		
		protected override void Render(HtmlTextWriter output)
		{
			StringBuilder sb = new StringBuilder();
			
			try
			{
				// The comparison is case-sensitive, and the cast requires the hosting page to be a
				// CustomPage. A failed cast lands in the empty catch, and nothing is written.
				if(((CustomPage)Page).SkinPart == "SystemAdmin")
				{
					// The notice appears when the license is not activated, when the current key
					// is empty, or when the key equals one fixed value.
					if(!LicensingHelper.IsLicenseActivated || LicensingHelper.CurrentLicenseKey == "" || LicensingHelper.CurrentLicenseKey == "7F1AA3-60508A-8B4926-B57AC5-FC9434-FD2F63")
					{
						sb.Append(SidebarCommon.GetPreTextHilite(PageString("Header")));
						sb.Append("<table class=lbitemhilite cellpadding=2 cellspacing=0 width=100%>");
						sb.AppendFormat("<tr><td class=lbitemhilite id=freeversiontext2q9876 name=freeversiontext2q9876>{0}</td></tr>", PageString("BodyText"));
						sb.AppendFormat("<tr><td class=lbitemhilite id=freeversiontext2q9877 name=freeversiontext2q9877>{0}</td></tr>", PageString("BodyText2"));
						sb.AppendFormat("<tr><td class=lbitemhilite align=right><a href=\"{0}\">{1}</a></td></tr>", EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmLicensing.aspx", PageString("MoreInformation"));
						sb.Append("</table>");
						
						sb.Append(SidebarCommon.GetPostText());
					}
				}
			}
			catch{}
			
			output.Write(sb.ToString());
		}
	}
	
	public class SidebarRss : System.Web.UI.WebControls.WebControl
	{
		protected string PageString(string ID) { return SidebarCommon.GlobalString("Skins._controls.RSS_" + ID); }
		
		protected override void Render(HtmlTextWriter output)
		{
			StringBuilder sb = new StringBuilder();
			
			try
			{
				RSSItem latestItem = null;
				RSSItem latestItemMatchingThisVersion = null;
				GetItemsToDisplay(ref latestItem, ref latestItemMatchingThisVersion);
				
				// Returning here skips output.Write, so a hidden control, or a feed with no
				// qualifying announcement, renders nothing at all.
				if(!Visible || (latestItem == null && latestItemMatchingThisVersion == null)) return;
				
				// display the latest announcement, if there is one and it isn't the same as the latest compatible one
				bool showLatest = latestItemMatchingThisVersion == null || (latestItem != null && latestItem.Title != latestItemMatchingThisVersion.Title);
				// Example: for app version 3.1 with items 3.2 and 4.0, the compatible item is 3.2
				// and the latest is 4.0; their titles differ, so both are shown with a <br>
				// between them. If only 3.2 exists, both references point to it and only the
				// compatible block shows. Every compatible item also qualifies as the latest, so
				// latestItem is never null when showLatest is true.
				bool showCompatible = latestItemMatchingThisVersion != null;
				
				sb.Append(SidebarCommon.GetPreText(PageString("RssUpdateHeader")));
				
				if(showCompatible)
				{
					sb.Append("<table class=lbitem cellpadding=2 cellspacing=0 width=100%>");
					// DateString is parsed with the server culture and rewritten as abbreviated
					// month, day and year. A string that does not parse throws into the catch.
					// Description and Link are inserted unencoded.
					sb.AppendFormat("<tr><td class=lbitem><b>{0}</b></td></tr>", DateTime.Parse(latestItemMatchingThisVersion.DateString).ToString("MMM dd, yyyy"));
					sb.AppendFormat("<tr><td class=lbitem>{0}</td></tr>", latestItemMatchingThisVersion.Description);
					sb.AppendFormat("<tr><td class=lbitem align=right><a href=\"{0}\" target=\"_blank\">{1}</a></td></tr>", latestItemMatchingThisVersion.Link, PageString("MoreInformation"));
					sb.Append("</table>");
				}
				if(showCompatible)
				{
					if(showLatest)
						sb.Append("<br>");
				}
				if(showLatest)
				{
					sb.Append("<table class=lbitem cellpadding=2 cellspacing=0 width=100%>");
					sb.AppendFormat("<tr><td class=lbitem><b>{0}</b></td></tr>", DateTime.Parse(latestItem.DateString).ToString("MMM dd, yyyy"));
					sb.AppendFormat("<tr><td class=lbitem>{0}</td></tr>", latestItem.Description);
					sb.AppendFormat("<tr><td class=lbitem align=right><a href=\"{0}\" target=\"_blank\">{1}</a></td></tr>", latestItem.Link, PageString("MoreInformation"));
					sb.Append("</table>");
				}
				
				sb.Append(SidebarCommon.GetPostText());
			}
			catch{}
			
			output.Write(sb.ToString());
		}
		
		/// <summary>
		/// Gets the latest announcement and the latest announcement that matches this version
		/// </summary>
		private void GetItemsToDisplay(ref RSSItem latestItem, ref RSSItem latestItemMatchingThisVersion)
		{
			// Every item title must parse as a System.Version. A title that does not parse throws
			// here, and Render's catch then drops the whole box.
			Version myVersion = new Version(CustomPage.ApplicationFullVersion);
			
			int myVersionMajor = myVersion.Major;
			RSSItem[] items = RenbeRix.Global.RssItems;
			Version latestAnnouncementVersionObj = null;
			Version latestAnnouncementVersionObjMatchedMyVersion = null;
			// Scans from the last item to the first. Because the tests below use a strict
			// less-than, when two items share a version the one later in the array is kept.
			for(int i = items.Length - 1; i >= 0; i--)
			{
				Version announcementVersionObj = new Version(items[i].Title);
				
				// only display if the announcement is "newer" or equal to this one
				if(announcementVersionObj >= myVersion)
				{
					// latest overall announcement
					if(latestAnnouncementVersionObj == null || latestAnnouncementVersionObj < announcementVersionObj)
					{
						latestItem = items[i];
						latestAnnouncementVersionObj = announcementVersionObj;
					}
					
					// latest announcement that matched this version
					if(myVersionMajor == announcementVersionObj.Major)
					{
						// Compatible means the same major number: for app 3.1, an item 3.4 counts
						// but 4.0 does not. Items older than the app were already skipped above.
						if(latestAnnouncementVersionObjMatchedMyVersion == null || latestAnnouncementVersionObjMatchedMyVersion < announcementVersionObj)
						{
							latestItemMatchingThisVersion = items[i];
							latestAnnouncementVersionObjMatchedMyVersion = announcementVersionObj;
						}
					}
				}
			}
		}
	}
}
