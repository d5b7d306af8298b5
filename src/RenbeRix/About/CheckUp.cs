/*
 * Builds a diagnostic page that runs a fixed series of server checks when the page loads and shows
 * the results as HTML tables. CheckAll gathers the results into five StringBuilders, one per
 * section: versions, locale, folder permissions, internet connectivity and product state. Each
 * section opens with GetTableStart, gets one GetRow per check and closes with GetTableEnd. A
 * failed check is caught and recorded as a row, so one failure does not stop the remaining checks.
 * The joined HTML is assigned to the Results label only at the very end.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Principal;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using System.Net;
using Microsoft.Win32;
using System.Globalization;
using RenbeRix.com.evbedex.activation;

namespace RenbeRix.About {
	/// <summary>
	/// This page checks the server setup to ensure that it is in a proper setup state.  This is primarily useful for helping
	/// customers receive support.
	/// </summary>
	public class CheckUp : System.Web.UI.Page {
		/// <summary>
		/// Receives the full HTML report in one assignment at the end of CheckAll; nothing else
		/// writes to it here.
		/// </summary>
		protected System.Web.UI.WebControls.Label Results;

		/// <summary>
		/// Runs every check on each request, including postbacks, because the handler has no
		/// IsPostBack test.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
			CheckAll();
		}

		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent attaches Page_Load before the base class runs its own
			// initialisation.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		/// <summary>
		/// Runs all checks in order and fills Results. The three flags below are reused: the Config
		/// check resets all of them after the MailProcessing check.
		/// </summary>
		public void CheckAll() {
			string sFilename;
			bool bReadAbility, bWriteAbility, bDeleteAbility;

			// Get version information
			StringBuilder sbVersion = new StringBuilder();
			
			sbVersion.Append(GetTableStart("Version Checks"));

			// Check .NET version
			sbVersion.Append(GetRow("OK", "Microsoft .Net Framework Mapping Test", "", false));
			try {
				string sVersion = RuntimeEnvironment.GetSystemVersion();
				// GetSystemVersion returns a string with a leading 'v', such as "v1.1.4322", and
				// Substring(1) drops it. That example gives Version 1.1.4322, which is greater
				// than 1.1 because a defined build beats an undefined one, so it passes. A version
				// of exactly "1.1" would fail.
				Version v = new Version(sVersion.Substring(1));
				Version compare = new Version(1,1);
				if (v > compare) {
					sbVersion.Append(GetRow("OK", "Microsoft .Net Framework Version - " + sVersion, "", false));
				} else {
					sbVersion.Append(GetRow("Failed", "Microsoft.Net Framework Version", "This product requires Microsoft.Net 1.1 in order to run.  This site, however is mapped to version " + sVersion + ".  You need to update the Framework version before this product will run correctly.", true));
				}
			} catch (Exception ex) {
				sbVersion.Append(GetRow("Failed", "Microsoft.Net Framework Version", "The Microsoft.Net Framework version could not be obtained.  The reason for this is " + ex.Message, true));
			}

			// Check DX version
			try {
				// A missing key returns null instead of throwing, so that case gets its own Failed
				// row. Errors such as a denied registry read go to the Skipped row below.
				RegistryKey rkDirectX = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DirectX");
				
				if (rkDirectX == null) {
					sbVersion.Append(GetRow("Failed", "DirectX Version - Undetected", "ZallaLio requires at least DirectX 8.0 in order to properly render charts.  You may update your version of DirectX by using Windows Update.", true));
				} else {
					// The default "Not Installed" comes back when the key exists but has no
					// Version value; that case writes a bare list item instead of a table row.
					string sVersion = (string)rkDirectX.GetValue("Version","Not Installed");
					if (sVersion == "Not Installed") {
						sbVersion.AppendFormat("<li>DirectX UNDETECTED: <font color=red>**FAIL**</font></li>");
					} else {
						try {
							Version v = new Version(sVersion);
							// Compares the whole four-part registry version against 4.8. The label
							// shows Minor and Build: for "4.09.00.0904", Minor is 9 and Build is
							// 0, so it reads "9.0".
							if (v >= new Version(4, 8)) {
								sbVersion.Append(GetRow("OK", string.Format("DirectX Version - {1}.{2} - v{0}", sVersion, v.Minor, v.Build), "", false));
							} else {
								sbVersion.Append(GetRow("Failed", string.Format("DirectX Version - {1}.{2} - v{0}", sVersion, v.Minor, v.Build), "ZallaLio requires at least DirectX 8.0 in order to properly render charts.  You may update your version of DirectX by using Windows Update.", true));
							}
						} catch {
							// Reached when the registry string does not parse as a Version, for
							// example when it contains letters.
							sbVersion.Append(GetRow("Failed", string.Format("DirectX Version - v{0}", sVersion), "The version of DirectX that you have installed was not recognized by ZallaLio.  ZallaLio requires at least DirectX 8.0 in order to properly render charts.  You may update your version of DirectX by using Windows Update.", true));
						}
					}
					rkDirectX.Close();
				}
			} catch (Exception ex) {
				sbVersion.Append(GetRow("Skipped", "DirectX Version - Not detectable", "ZallaLio could not detect DirectX on your system because of an error.  The error is " + ex.Message + ".  Ensure that you have installed DirectX 8.0 or higher.  If you have, please ignore this message.", true));
			}

			// Check ZallaLio version
			string sVer;
			try {
				sVer = Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
				sbVersion.Append(GetRow("OK", "ZallaLio Product Version - v" + sVer, "", false));
			} catch (Exception ex) {
				sbVersion.Append(GetRow("Failed", "ZallaLio Product Version", "The ZallaLio version could not be obtained.  The reason for this is " + ex.Message, true));
			}
			
			// Get username
			string sUsername = "";
			try {
				WindowsIdentity wi;
				WindowsPrincipal wp;
				wi = WindowsIdentity.GetCurrent();
				wp = new WindowsPrincipal(wi);
				sUsername = wp.Identity.Name;
				if (sUsername.Split(new char[] {'\\','/'}, 2).Length == 2) {
					sUsername = sUsername.Split(new char[] {'\\','/'}, 2)[1];
				}
				// Like the DirectX fallback above, this writes a list item, not a GetRow table
				// row, into the version table.
				sbVersion.AppendFormat("<li>NT Username to use for permissions: <b>{0}</b></li>", sUsername);
			} catch (Exception) {
				sbVersion.AppendFormat("<li>NT Username to use for permissions: <font color=red>**FAIL**</font> - Unable to gather username information</li>");
			}

			sbVersion.Append(GetTableEnd());

			// Get Locale
			StringBuilder sbLocale = new StringBuilder();
			
			sbLocale.Append(GetTableStart("Locale Settings"));

			try {
				string osCultureName;
				string ThreadCultureName;
				string CurrentUICultureName;
				// Shows three cultures side by side: the installed OS UI culture, the thread's
				// formatting culture and the thread's UI culture.
				osCultureName = CultureInfo.InstalledUICulture.Name + " - " + CultureInfo.InstalledUICulture.EnglishName;
				ThreadCultureName = CultureInfo.CurrentCulture.Name + " - " + CultureInfo.CurrentCulture.EnglishName;
				CurrentUICultureName = CultureInfo.CurrentUICulture.Name + " - " + CultureInfo.CurrentUICulture.EnglishName;
				sbLocale.Append(GetRow("OK", "OS Locale - " + osCultureName, "", false));
				sbLocale.Append(GetRow("OK", "Current Locale - " + ThreadCultureName, "", false));
				sbLocale.Append(GetRow("OK", "CurrentUI Locale - " + CurrentUICultureName, "", false));
				// The sample date and time are formatted with the current culture, so they show
				// the live format rather than a fixed pattern.
				sbLocale.Append(GetRow("OK", "Date Format - " + DateTime.Now.ToShortDateString(), "", false));
				sbLocale.Append(GetRow("OK", "Time Format - " + DateTime.Now.ToShortTimeString(), "", false));
			} catch (Exception ex) {
				sbLocale.Append(GetRow("Failed", "Locale Settings", "The locale settings could not be obtained.  The reason for this is " + ex.Message, true));
			}

			sbLocale.Append(GetTableEnd());
			// Check permissions
			StringBuilder sbPermissions = new StringBuilder();
			
			sbPermissions.Append(GetTableStart("Folder Permissions"));

			//
			// Check permissions issues (the non-registry stuff only)
			//
			sFilename = EvbeDex.Web.WebPath.PhysicalAppPath + @"MailProcessing\AboutThisFolder.txt";
			try {
				// Opening and then closing an existing file proves read access without changing
				// anything.
				StreamReader sr = new StreamReader(sFilename);
				sr.Close();
				bReadAbility = true;
			} catch {
				bReadAbility = false;
			}
			try {
				sFilename = EvbeDex.Web.WebPath.PhysicalAppPath + @"MailProcessing\TestFile-DeleteMe.txt";
				// Writing with append set to false creates the test file or overwrites it, so
				// repeated runs do not pile up content.
				StreamWriter sw = new StreamWriter(sFilename,false);
				sw.WriteLine("This is a test file.  Feel free to delete it.");
				sw.Close();
				bWriteAbility = true;
				// If the existing file could not be read, reading the file just written gives a
				// second chance to prove read access.
				if (bReadAbility == false) {
					try {
						sFilename = EvbeDex.Web.WebPath.PhysicalAppPath + @"MailProcessing\TestFile-DeleteMe.txt";
						StreamReader sr = new StreamReader(sFilename);
						sr.Close();
						bReadAbility = true;
					} catch {
						// Do nothing
					}
				}
				try {
					sFilename = EvbeDex.Web.WebPath.PhysicalAppPath + @"MailProcessing\TestFile-DeleteMe.txt";
					// Deleting the test file tests delete rights and also removes the file this
					// check created.
					File.Delete(sFilename);
					bDeleteAbility = true;
				} catch {
					bDeleteAbility = false;
				}
			} catch {
				bWriteAbility = false;
				bDeleteAbility = false;
			}

			// Passes only when all three flags are true; otherwise the message lists every failed
			// right, followed by the advice sentence.
			if (bReadAbility && bWriteAbility != false && bDeleteAbility != false) {
				sbPermissions.Append(GetRow("OK", "/MailProcessing/ Folder Permissions Test", "", false));
			} else {
				string sMessage = "";
				if (bReadAbility == false)
					sMessage +=  "Cannot READ from the directory.  ";
				if (bWriteAbility == false)
					sMessage += "Cannot WRITE to the directory.  ";
				if (bDeleteAbility == false)
					sMessage += "Cannot DELETE from the directory.  ";
				sMessage += "Please modify the permissions using NTFS.";
				sbPermissions.Append(GetRow("Failed", "/MailProcessing/ Folder Permissions Test", sMessage, true));
			}

			//
			// Check permissions issues (the non-registry stuff only)
			//
			sFilename = EvbeDex.Web.WebPath.PhysicalAppPath + @"Config\AboutThisFolder.txt";
			// Same read, write and delete sequence for the Config folder. Here read access depends
			// only on the existing file, because no second read of the test file is tried.
			try {
				StreamReader sr = new StreamReader(sFilename);
				sr.Close();
				bReadAbility = true;
			} catch {
				bReadAbility = false;
			}
			try {
				sFilename = EvbeDex.Web.WebPath.PhysicalAppPath + @"Config\TestFile-DeleteMe.txt";
				StreamWriter sw = new StreamWriter(sFilename,false);
				sw.WriteLine("This is a test file.  Feel free to delete it.");
				sw.Close();
				bWriteAbility = true;
				try {
					sFilename = EvbeDex.Web.WebPath.PhysicalAppPath + @"Config\TestFile-DeleteMe.txt";
					File.Delete(sFilename);
					bDeleteAbility = true;
				} catch {
					bDeleteAbility = false;
				}
			} catch {
				bWriteAbility = false;
				bDeleteAbility = false;
			}

			if (bReadAbility && bWriteAbility != false && bDeleteAbility != false) {
				sbPermissions.Append(GetRow("OK", "/Config/ Folder Permissions Test", "", false));
			} else {
				string sMessage = "";
				if (bReadAbility == false)
					sMessage +=  "Cannot READ from the directory.  ";
				if (bWriteAbility == false)
					sMessage += "Cannot WRITE to the directory.  ";
				if (bDeleteAbility == false)
					sMessage += "Cannot DELETE from the directory.  ";
				sMessage += "Please modify the permissions using NTFS.";
				sbPermissions.Append(GetRow("Failed", "/Config/ Folder Permissions Test", sMessage, true));
			}
			

			sbPermissions.Append(GetTableEnd());

			// Check network connections
            StringBuilder sbNetwork = new StringBuilder();
			
			sbNetwork.Append(GetTableStart("Internet Connectivity"));
			//
			// Check connectivity to certain URLs.
			//
			try {
				
				// Any exception from GetResponse, including an error HTTP status, counts as a
				// failed connection.
				WebRequest wrRequest = WebRequest.Create("http://www.yahoo.com");
				WebResponse wrResponse = wrRequest.GetResponse();
				wrResponse.Close();
				sbNetwork.Append(GetRow("OK", "Connect to yahoo.com", "", false));
			} catch (Exception ex) {
				sbNetwork.Append(GetRow("Failed", "Connect to yahoo.com", ex.Message, true));
			}
			try {
				
				WebRequest wrRequest = WebRequest.Create("http://www.google.com");
				WebResponse wrResponse = wrRequest.GetResponse();
				wrResponse.Close();
				sbNetwork.Append(GetRow("OK", "Connect to google.com", "", false));
			} catch (Exception ex) {
				sbNetwork.Append(GetRow("Failed", "Connect to google.com", ex.Message, true));
			}
			try {
				
				WebRequest wrRequest = WebRequest.Create("http://activation.example/Billing/Services/Activation.asmx");
				WebResponse wrResponse = wrRequest.GetResponse();
				wrResponse.Close();
				sbNetwork.Append(GetRow("OK", "Connect to activation page", "", false));
			} catch (Exception) {
				// This failure row passes an empty note with ShowNotes false, so no exception text
				// is shown.
				sbNetwork.Append(GetRow("Failed", "Connect to activation page", "", false));
			}
			try {
				com.evbedex.activation.Activation objActivation = new com.evbedex.activation.Activation();
				// The test string contains quotes and symbols, so an exact round trip through Echo
				// shows that such characters survive the service call unchanged.
				string PassedString = "This is a test.  This should return properly - wawawa '#$@^@";
				if (PassedString == objActivation.Echo(PassedString)) {
					sbNetwork.Append(GetRow("OK", "Activation parameter passing", "", false));
				} else {
					sbNetwork.Append(GetRow("Failed", "Activation parameter passing", "Return value did not match", false));
				}
			} catch (Exception ex) {
				sbNetwork.Append(GetRow("Failed", "Activation parameter passing", ex.Message, true));
			}

			sbNetwork.Append(GetTableEnd());
			StringBuilder sbProduct = new StringBuilder();
			

			sbProduct.Append(GetTableStart("Product Checks"));
			// Stays null when the service call throws, and the activation check below uses that to
			// choose Skipped.
			ZallaLio.RemoteInterface.DataClasses.LicenseData LicData = null;
			try {
				LicData = EvbeDex.ZallaLio.Remoting.RemoteServers.GetLicenseInfo();
				sbProduct.Append(GetRow("OK", "Connection to ZallaLio Service", "", false));
			} catch (Exception ex) {
				sbProduct.Append(GetRow("Failed", "Connection to ZallaLio Service", ex.Message, true));
			}

			if (LicData != null) {
				if (LicData.isActivated) {
					sbProduct.Append(GetRow("OK", "Product Activated?", "", false));
				} else {
					sbProduct.Append(GetRow("Failed", "Product Activated?", "", false));
				}
			} else {
				sbProduct.Append(GetRow("Skipped", "Product Activated?", "This test was skipped because the ZallaLio Service could not be contacted.", true));
			}
			sbProduct.Append(GetTableEnd());
			// Joins the sections in a fixed order: versions, locale, permissions, network,
			// product.
			Results.Text = sbVersion.ToString() + sbLocale.ToString() + sbPermissions.ToString() + sbNetwork.ToString() + sbProduct.ToString();
		}

		/// <summary>
		/// Opens an outer bordered table and an inner table whose first row is a navy header
		/// holding categoryName. GetTableEnd must be called later to close both tables.
		/// </summary>
		public string GetTableStart(string categoryName) {
			return "<table cellpadding=\"0\" cellspacing=\"0\" border=\"1\" width=\"90%\" align=\"center\" bgcolor=\"white\"><tr><td><table cellpadding=\"5\" cellspacing=\"0\" border=\"0\" width=\"100%\" bgcolor=\"white\"><tr bgcolor=\"navy\"><td colspan=\"2\" bgcolor=\"navy\"><font color=\"white\"><b>" + categoryName + "</b></font></td></tr>\r\n";

		}
		
		public string GetTableEnd() {
			// Closes the inner and outer tables that GetTableStart opened and adds a line break
			// after them.
			return "</table></td></tr></table><br>\r\n";
		}

		/// <summary>
		/// Builds one two-column row. The status match ignores case, so "OK" shows as green
		/// "Passed" and "Failed" as red "Failed". Any other value, such as "Skipped", is shown as
		/// given. The Notes row is added only when ShowNotes is true, whatever Notes contains.
		/// </summary>
		public string GetRow(string successOrFail, string Test, string Notes, bool ShowNotes) {
			StringBuilder sb = new StringBuilder();
			
			sb.Append("<tr><td width=2% nowrap>");
			if (successOrFail.ToLower(CultureInfo.InvariantCulture) == "failed") {
				sb.Append("<font color=\"red\">Failed&nbsp;</font>");
			} else if (successOrFail.ToLower(CultureInfo.InvariantCulture) == "ok") {
				sb.Append("<font color=\"green\">Passed&nbsp;</font>");
			} else {
				sb.AppendFormat("{0}&nbsp;", successOrFail);
			}
			sb.AppendFormat("</td><td>{0}</td></tr>", Test);

			if (ShowNotes) {
				sb.AppendFormat("<tr><td></td><td>Notes: {0}</td></tr>", Notes);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Opens an existing file in append mode and closes it again without writing, so the
		/// content is left as it was. A file that does not exist returns true without any check
		/// being made.
		/// </summary>
		public bool CheckWrite(string filename) {
			try {
				if (File.Exists(filename)) {
					StreamWriter sw = new StreamWriter(filename, true);
					sw.Close();
				}
			}
			catch {
				return false;
			}

			return true;
		}
	}
}
