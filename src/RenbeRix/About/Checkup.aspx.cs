/*
 * Runs a set of server diagnostics on every page load and writes the outcome as HTML into the
 * Results label. CheckAll builds one StringBuilder through several sections: version and runtime,
 * locale, folder permissions, internet connectivity, and product checks. Each section opens with
 * GetTableStart, adds rows through GetRow and closes with GetTableEnd. Each check is wrapped so
 * that an exception becomes a Failed row and the rest of the report still runs. The permission
 * checks create and delete real test files, and the connectivity and product checks make live
 * network calls.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Text;
using System.Reflection;
using System.Net;
using EvbeDex.LicensingEx;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;
using System.Diagnostics;
using System.Security.Principal;
using System.Globalization;
using System.Security.Cryptography;
using System.Net.Http;

namespace RenbeRix.About
{
    public class Checkup : System.Web.UI.Page
    {
        /// <summary>
        /// HTML content coming from control
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        /// <summary>
        /// Label for output of checkup
        /// </summary>
        protected System.Web.UI.WebControls.Label Results;
        /// <summary>
        /// Event to check stuff on page load
        /// </summary>
        /// <param name="sender">Object event was called from</param>
        /// <param name="e">Event parameters</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // There is no IsPostBack check, so every request reruns all checks, including the file
            // writes and network calls.
            CheckAll();
        }

        /// <summary>
        /// Checks all the known spots
        /// </summary>
        public void CheckAll()
        {
            string filename;
            // These flags are shared by the MailProcessing and App_Data sections, and each section
            // reassigns all three before reading them.
            bool CanRead = false, CanWrite = false, CanDelete = false;
            StringBuilder sb = new StringBuilder();

            sb.Append(GetTableStart("Version Checks"));

            /// Version
            try
            {
                string version = Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
                sb.Append(GetRow("Info", "ZallaLio Version - " + version, "", false));
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "ZallaLio Version", "The ZallaLio version could not be obtained.  The reason for this is " + ex.Message, true)); }
            
            /// Hosted Process Type
            sb.Append(GetRow("Info", "Hosting Process: " + Process.GetCurrentProcess().ProcessName, "", false));
            sb.Append(GetRow("Info", "Pipeline Mode: " + ((HttpRuntime.UsingIntegratedPipeline) ? "Integrated" : "Classic"), "", false));
            
            /// .NET Version
            try
            {
				// Environment.Version is the runtime version. On .NET Framework 4.x it reads
				// 4.0.30319.x, and that is greater than Version(4,0) because the unset build part
				// of 4.0 compares as -1.
				var dotNetVersion = Environment.Version;
				var minRequiredVersion = new Version(4,0);
				
				if (dotNetVersion >= minRequiredVersion)
				{
                    sb.Append(GetRow("OK", "Microsoft.Net Framework Version: " + dotNetVersion, "", false));
				}
				else
				{
                    sb.Append(GetRow("Failed", "Microsoft.Net Framework Version: " + dotNetVersion, "Incorrect version of .Net", true));
				}
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "Microsoft.Net Framework Version: Could not obtain", HttpUtility.HtmlEncode(ex.ToString()), true)); }

            sb.Append(GetTableEnd());

            /// Windows Locale settings
            sb.Append(GetTableStart("System Locale Settings"));
            try
            {
                // InstalledUICulture is the culture the OS was installed with, not the request's
                // thread culture, so these rows describe the machine.
                string osLocale = CultureInfo.InstalledUICulture.Name + " - " + CultureInfo.InstalledUICulture.EnglishName;
                sb.Append(GetRow("Info", "OS Locale - " + osLocale, "", false));
                // The "d" and "t" standard patterns show the culture's short date and short time
                // formats; en-US, for example, uses M/d/yyyy for "d".
                sb.Append(GetRow("Info", "OS Date Format - " + DateTime.Now.ToString("d", CultureInfo.InstalledUICulture), "", false));
                sb.Append(GetRow("Info", "OS Time Format - " + DateTime.Now.ToString("t", CultureInfo.InstalledUICulture), "", false));
                sb.Append(GetRow("Info", string.Format("OS Default Encoding - {0}, {1}", Encoding.Default.EncodingName, Encoding.Default.BodyName), "", false));
                // TimeZoneInfo.ToString returns the zone's display name.
                sb.Append(GetRow("Info", string.Format("OS Time Zone - {0}", TimeZoneInfo.Local), "", false));
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "Locale Settings", "The locale settings could not be obtained.  The reason for this is " + ex.Message, true)); }

            sb.Append(GetTableEnd());

            /// Permissions on directory
            sb.Append(GetTableStart("Folder Permissions"));
            try
            {
                string ident = new WindowsPrincipal(WindowsIdentity.GetCurrent()).Identity.Name;
                // Splitting with a count of 2 keeps everything after the first backslash or slash,
                // so "DOMAIN\svc" becomes "svc". A name without a separator is left unchanged.
                if (ident.Split(new char[] { '\\', '/' }, 2).Length == 2)
                    ident = ident.Split(new char[] { '\\', '/' }, 2)[1];
                sb.Append(GetRow("Info", "NT Username to use for permissions: " + ident, "", false));
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "NT Username to use for permissions", "Unable to gather username information.  The reason for this is " + ex.Message, true)); }
            
            ///MailProcessing
            try
            {
                // Opening the reader is enough to prove read access and nothing is read. The check
                // depends on AboutThisFolder.txt existing, so a missing file counts as no read
                // access until the fallback below runs.
                filename = EvbeDex.Web.WebPath.PhysicalAppPath + "MailProcessing/AboutThisFolder.txt";
                StreamReader sr = new StreamReader(filename);
                sr.Close();
                CanRead = true;
            }
            catch { CanRead = false; }

            try
            {
                filename = EvbeDex.Web.WebPath.PhysicalAppPath + "MailProcessing/TestFile-DeleteMe.txt";
                // Passing false for append overwrites any earlier test file of the same fixed
                // name.
                StreamWriter sw = new StreamWriter(filename, false);
                sw.WriteLine("This is a test file.  Feel free to delete it.");
                sw.Close();
                CanWrite = true;
                // Fallback: if the marker file could not be read, reading the file just written
                // still proves read access.
                if (!CanRead)
                {
                    try
                    {
                        filename = EvbeDex.Web.WebPath.PhysicalAppPath + "MailProcessing/TestFile-DeleteMe.txt";
                        StreamReader sr = new StreamReader(filename);
                        sr.Close();
                        CanRead = true;
                    }
                    catch { }
                }

                // Delete is only tried once the write has succeeded. When the write throws, the
                // outer catch clears both write and delete, because nothing was created.
                try
                {
                    filename = EvbeDex.Web.WebPath.PhysicalAppPath + "MailProcessing/TestFile-DeleteMe.txt";
                    File.Delete(filename);
                    CanDelete = true;
                }
                catch
                {
                    CanDelete = false;
                }
            }
            catch { CanWrite = false; CanDelete = false; }

            if (CanRead && CanWrite && CanDelete)
                sb.Append(GetRow("OK", "/MailProcessing/ Folder Permissions Test", "", false));
            else
            {
                // Each failed flag adds its own sentence. A write failure, for example, also
                // clears CanDelete, giving "Cannot WRITE… Cannot DELETE… Please modify…".
                string notes = "";
                if (!CanRead)
                    notes += "Cannot READ from the directory.  ";
                if (!CanWrite)
                    notes += "Cannot WRITE to the directory.  ";
                if (!CanDelete)
                    notes += "Cannot DELETE from the directory.  ";

                notes += "Please modify the permissions using NTFS.";

                sb.Append(GetRow("Failed", "/MailProcessing/ Folder Permissions Test", notes, true));
            }



            ///App_Data
            try
            {
                // Unlike MailProcessing, App_Data has no fallback read, so a missing
                // PagePermissions.txt is reported as no read access.
                filename = EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/PagePermissions.txt";
                StreamReader sr = new StreamReader(filename);
                sr.Close();
                CanRead = true;
            }
            catch { CanRead = false; }

            try
            {
                filename = EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/TestFile-DeleteMe.txt";
                StreamWriter sw = new StreamWriter(filename, false);
                sw.WriteLine("This is a test file.  Feel free to delete it.");
                sw.Close();
                CanWrite = true;
                try
                {
                    filename = EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data/TestFile-DeleteMe.txt";
                    File.Delete(filename);
                    CanDelete = true;
                }
                catch
                {
                    CanDelete = false;
                }
            }
            catch { CanWrite = false; CanDelete = false; }

            if (CanRead && CanWrite && CanDelete)
                sb.Append(GetRow("OK", "/App_Data/ Folder Permissions Test", "", false));
            else
            {
                string notes = "";
                if (!CanRead)
                    notes += "Cannot READ from the directory.  ";
                if (!CanWrite)
                    notes += "Cannot WRITE to the directory.  ";
                if (!CanDelete)
                    notes += "Cannot DELETE from the directory.  ";

                notes += "Please modify the permissions using NTFS.";

                sb.Append(GetRow("Failed", "/App_Data/ Folder Permissions Test", notes, true));
            }

            /// Temp
            string tempDir = @"C:\Windows\Temp";
            try
            {
                tempDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Temp");
                // The "n" GUID format gives 32 hex digits without hyphens, so concurrent requests
                // never share a test file name.
                filename = Path.Combine(tempDir, Guid.NewGuid().ToString("n") + ".tmp");
                StreamWriter sw = new StreamWriter(filename, false);
                sw.WriteLine("This is a test file.  Feel free to delete it.");
                sw.Close();
                try
                {
                    File.Delete(filename);
                    sb.Append(GetRow("OK", tempDir, "", false));
                }
                catch (Exception ex)
                {
                    // The write succeeded but the delete failed, so the check is split into a
                    // passed write row and a failed delete row.
                    sb.Append(GetRow("OK", tempDir + " write test", "", false));
                    sb.Append(GetRow("Failed", tempDir + " delete test", HttpUtility.HtmlEncode(ex.ToString()), true));
                }
            }
            catch (Exception ex)
            {
                sb.Append(GetRow("Failed", tempDir + " write test", HttpUtility.HtmlEncode(ex.ToString()), true));
                // The delete cannot be tried without a file, so it is reported as Skipped with no
                // notes shown.
                sb.Append(GetRow("Skipped", tempDir + " delete test", "", false));
            }

            sb.Append(GetTableEnd());

            /// Internet connectivity
            sb.Append(GetTableStart("Internet Connectivity"));
            try
            {
                // Name resolution is tested apart from the HTTP request, so the report can tell a
                // DNS failure from an unreachable host.
                System.Net.Dns.GetHostEntry("www.yahoo.com");
                sb.Append(GetRow("OK", "resolve yahoo.com", "", false));
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "resolve yahoo.com", ex.Message, true)); }

            try
            {
                // GetResponse throws a WebException for error status codes as well as for
                // connection failures, so either case ends in a Failed row carrying the message.
                using (WebResponse wr = WebRequest.Create("http://www.yahoo.com").GetResponse()) { wr.Close(); }
                sb.Append(GetRow("OK", "http to yahoo.com", "", false));
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "http to yahoo.com", ex.Message, true)); }


            try
            {
                System.Net.Dns.GetHostEntry("www.google.com");
                sb.Append(GetRow("OK", "resolve google.com", "", false));
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "resolve google.com", ex.Message, true)); }

            try
            {
                using (WebResponse wr = WebRequest.Create("http://www.google.com").GetResponse()) { wr.Close(); }
                sb.Append(GetRow("OK", "http to google.com", "", false));
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "http to google.com", ex.Message, true)); }

            sb.Append(GetTableEnd());

            /// Products
            sb.Append(GetTableStart("Product Checks"));

            // Stays null if the service call throws, and that selects the Skipped row below
            // instead of an activation result.
            LicenseData status = null;

            // Checks activation endpoints 0 and 1 before the cryptography and service checks, each
            // adding its own row.
            VerifyActivationEcho(sb, 0);
            VerifyActivationEcho(sb, 1);

            CheckCryptography(sb);
           
            try
            {
                status = EvbeDex.ZallaLio.Remoting.RemoteServers.GetLicenseInfo();
                sb.Append(GetRow("OK", "Connection to ZallaLio Service", "", false));
            }
            catch (Exception ex) { sb.Append(GetRow("Failed", "Connection to ZallaLio Service", ex.Message, true)); }
           
            if (status != null)
            {
                // A reachable service that reports no activation gives a Failed row without notes.
                if (status.isActivated)
                    sb.Append(GetRow("OK", "Product Activated?", "", false));
                else
                    sb.Append(GetRow("Failed", "Product Activated?", "", false));
            }
            else
                sb.Append(GetRow("Skipped", "Product Activated?", "This test was skipped because the ZallaLio Service could not be contacted.", true));

            sb.Append(GetTableEnd());

            // The whole report is assigned in one step, after every section has been closed.
            Results.Text = sb.ToString();
        }

        private void VerifyActivationEcho(StringBuilder sb, int server)
        {
            // The host index is the absolute value of server modulo 50: 0 gives "a0", 51 gives
            // "a1" and -3 gives "a3". The row label below uses the raw argument.
            var url = string.Format("https://a{0}.activation.example/api/v1/diagnostics/echo", Math.Abs(server % 50));
            
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Accept = "application/json";
                req.Method = "POST";
                req.ContentType = "application/json";

                // The body is the JSON string literal "Echo Test", quotes included. Disposing the
                // writer flushes and closes the request stream, which must happen before
                // GetResponse.
                using (StreamWriter sw = new StreamWriter(req.GetRequestStream()))
                {
                    sw.Write(Newtonsoft.Json.JsonConvert.SerializeObject("Echo Test"));
                }

                // Error status codes throw here and are reported through the catch with the full,
                // HTML-encoded exception text.
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    Stream respStream = resp.GetResponseStream();

                    // Stream.Null is checked as well as null, so an empty stream object is treated
                    // the same as having no stream.
                    if (respStream == null || respStream == Stream.Null)
                        throw new Exception("Response stream was NULL");

                    using (StreamReader sr = new StreamReader(respStream))
                    {
                        // The body must be a JSON string. Any other JSON shape throws during
                        // deserialization and reaches the catch, and a string that differs from
                        // "Echo Test" in any character, case included, gives the "bad result" row.
                        string result = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(sr.ReadToEnd());

                        if (result == "Echo Test")
                            sb.Append(GetRow("OK", "Activation ECHO A" + server, "", false));
                        else
                            sb.Append(GetRow("Failed", "Activation ECHO A" + server, "Communicated, but got bad result: " + result, true));
                    }
                }
            }
            catch (Exception ex)
            {
                sb.Append(GetRow("Failed", "Activation ECHO A" + server, HttpUtility.HtmlEncode(ex.ToString()), true));
            }
        }

        private void CheckCryptography(StringBuilder sb)
        {
            string errorInfo;

            // Pass or fail comes from the licensing library. On failure its errorInfo text is
            // HTML-encoded into the notes, and on success the text is not used.
            if (License.AreEncryptionMethodsAvailable(out errorInfo))
                sb.Append(GetRow("OK", "Cryptography Tests", "", false));
            else
                sb.Append(GetRow("Failed", "Cryptography Tests", HttpUtility.HtmlEncode(errorInfo), true));
        }

        /// <summary>
        /// Checks to see if a given file is writable
        /// </summary>
        /// <param name="filename">Location to file</param>
        /// <returns>True if file can be written into, otherwise false</returns>
        public bool CheckWrite(string filename)
        {
            try
            {

                // An existing file is opened in append mode and closed with nothing written, so
                // its contents stay the same. A file that does not exist returns true without any
                // check.
                if (File.Exists(filename))
                {
                    StreamWriter FR = new StreamWriter(filename, true);
                    FR.Close();
                }
                return true;
            }
            catch
            {
                // Any exception from opening the file, such as access denied or a sharing
                // conflict, is turned into false.
                return false;
            }
        }

        /// <summary>
        /// Builds table header
        /// </summary>
        /// <param name="categoryName">Category name for test</param>
        /// <returns>HTML to build table</returns>
        public string GetTableStart(string categoryName)
        { return "<table><tr><th colspan=\"2\">" + categoryName + "</th></tr>"; }

        /// <summary>
        /// Builds table footer
        /// </summary>
        /// <returns>HTML to build table</returns>
        public string GetTableEnd()
        { return "</table>\r\n"; }

        /// <summary>
        /// Build row of test
        /// </summary>
        /// <param name="successOrFail">Whether test was a success or failure</param>
        /// <param name="Test">Test that was performed</param>
        /// <param name="Notes">Notes concerning the test results</param>
        /// <param name="ShowNotes">Whether to show notes in HTML</param>
        /// <returns>HTML to build row</returns>
        public string GetRow(string successOrFail, string Test, string Notes, bool ShowNotes)
        {
            // Test and Notes are inserted into the markup as given, which is why callers
            // HTML-encode exception text before passing it in.
            StringBuilder sb = new StringBuilder();
            sb.Append("<tr>");

            // The status match ignores case under the invariant culture. "failed", "ok" and "info"
            // map to fixed cells, and any other value, such as "Skipped", is shown verbatim in a
            // success-styled cell followed by a non-breaking space.
            if (successOrFail.ToLower(CultureInfo.InvariantCulture) == "failed")
                sb.Append("<td class=\"failed\">Failed</td>");
            else if (successOrFail.ToLower(CultureInfo.InvariantCulture) == "ok")
                sb.Append("<td class=\"success\">Passed</td>");
            else if (successOrFail.ToLower(CultureInfo.InvariantCulture) == "info")
                sb.Append("<td class=\"info\">Info</td>");
            else
                sb.AppendFormat("<td class=\"success\">{0}&nbsp;</td>", successOrFail);

            sb.AppendFormat("<td>{0}</td></tr>", Test);

            // Notes go in a second row with an empty first cell. When ShowNotes is false the notes
            // are dropped even if they are not empty.
            if (ShowNotes)
                sb.AppendFormat("<tr><td class=\"success\"></td><td>Notes: {0}</td></tr>", Notes);

            return sb.ToString();
        }
    }
}
