using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ZallaLio.Common;
using ZallaLio.RemoteInterface;

using EvbeDex.Common;
using EvbeDex.Web;

namespace RenbeRix.HelperClasses
{	
	public class CustomMasterPage : MasterPage
	{
		/// <summary>
		/// Used for rendering the HTML properties control's PageID
		/// </summary>
		public string PageID
		{
			get
			{
				// The cast throws when the page does not derive from CustomPage.
				return ((CustomPage)Page).GetPageID();
			}
		}

		public string DefaultSection
		{
			get
			{
				return NavigationSection.GetDefaultSection().SectionName;
			}
		}

		public string ExtraHelpID
		{
			get
			{
				return ((CustomPage)Page).ExtraHelpID;
			}
		}

		public string Copyright
		{
			get
			{
				return ResourceManager.CopyrightHtml;
			}
		}

		public string ProductTitle
		{
			get 
			{
				// ToString(3) keeps major.minor.build, for example "15.2.6000".
				string versionNumber = System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
				return CustomMailPage.ApplicationFriendlyName.Replace("&#8482;", "") + " " + versionNumber;
			}
		}

		public string TextDirectionClass
		{
			get
			{
				return "";
			}
		}

		public string TextDirection
		{
			get
			{
				if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
					return "rtl";

				return "ltr";
			}
		}

		public string GlobalString(string ID)
		{
			return ResourceManager.GetGlobalResourceString(ID);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// The banner comes before all page markup and shows the current year.
			writer.Write(String.Format("<!-- Copyright(c) 2003-{0} Northwind Software Inc.  All Rights Reserved. http://www.northwind-software.example/ -->\r\n", DateTime.Now.Year));

			// No-cache items must be added before base.Render writes the head, or they will not
			// reach the output.
			if (Page is CustomPage)
				((CustomPage) Page).AddNoCacheHeadItems();

			base.Render(writer);
		}

		public string SetCustomLogo()
		{
			// Check the domain first because the account cannot login without the domain
			if (Global.CurrentUser != null)
			{
				if (!Global.CurrentUser.Domain.IsNullOrEmpty())
				{
					string currentUserDomain = Global.CurrentUser.Domain;
					// Icons are stored under the Base64 of the name plus ".ico", and the lookup
					// only matches a file named this way.
					string currentUserBase64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(currentUserDomain), 0, currentUserDomain.Length) + ".ico";
					if (File.Exists(WebPath.PhysicalAppPath + "App_Data/Images/" + currentUserBase64String))
					{
						return GetSiteRoot() + "ImagesResourceHandler.ashx?file=" + currentUserBase64String;
					}
				}
				else
				{
					// Users without a domain fall back straight to the shared icon, as the host
					// lookup below would also do.
					if (File.Exists(WebPath.PhysicalAppPath + "App_Data/Images/" + 0x7fffffff + ".ico"))
					{
						return GetSiteRoot() + "ImagesResourceHandler.ashx?file=" + 0x7fffffff + ".ico";
					}
				}
				
			}

			// If they're not logged in, find the custom icon based on their hostname
			string host = "";
			int offset = 0;
			string[] hostnameArray = Request.Url.Authority.Split('.');

			// Try the whole hostname including subdomains
			// If that's not found, try making the host the base host + first subdomain + base host
			// Try this iteratively until all permutations have been tested
			// i.e. mail.stuff.example.com -> host = mail.stuff.example.com -> stuff.example.com	-> example.com -> <none>
			do
			{
				// Authority keeps any port, so the last label can read like "com:8080". Each pass
				// drops one leading label. "mail.stuff.example.com" tries
				// "mail.stuff.example.com", "stuff.example.com" and "example.com", and never the
				// last label alone. A two-label host gets one try.
				string portion = string.Join(".", hostnameArray, offset, hostnameArray.Length - offset);
				string portionBase64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(portion), 0, portion.Length) + ".ico";
				if (File.Exists(WebPath.PhysicalAppPath + "App_Data/Images/" + portionBase64String))
				{
					host = portionBase64String;
					break;
				}

				offset++;
			} while (offset < hostnameArray.Length - 1);

			// If a host has not been found then use the base icon if it exists
			if (host.IsNullOrEmpty() && File.Exists(WebPath.PhysicalAppPath + "App_Data/Images/" + 0x7fffffff + ".ico"))
			{
				host = 0x7fffffff + ".ico";
			}

			if (host.IsNullOrEmpty())
			{
				return "";
			}
			else
			{
				return GetSiteRoot() + "ImagesResourceHandler.ashx?file=" + host;
			}
		}

		/// <summary>
		/// Gets the site root for default user when specified
		/// </summary>	
		private static string GetSiteRoot()
		{
			// This stays null when there is no HttpContext, and callers append to it as given.
			string strAppPath = null;

			if (HttpContext.Current != null)
			{
				HttpRequest request = HttpContext.Current.Request;

				strAppPath = request.Url.GetLeftPart(UriPartial.Authority);

				if (request.Url.Segments.Length == 4) //defaultuser in url
					strAppPath += "/" + request.Url.Segments[1];

				if (!strAppPath.EndsWith("/"))
					strAppPath = strAppPath + "/";
			}

			return strAppPath;
		}
	}
}
