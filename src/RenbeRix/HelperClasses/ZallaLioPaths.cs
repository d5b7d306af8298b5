/*
 * Builds and caches the physical and virtual locations of the MailProcessing folder under the
 * application, creating the physical folder on first use. The NS variants drop the trailing
 * separator; for example, a virtual path of "/app/MailProcessing/" gives "/app/MailProcessing".
 */
using System.Web;

using EvbeDex.Web;

namespace RenbeRix.HelperClasses
{
    public class ZallaLioPaths
    {
        protected static string _MailProcessingPath = "";
        protected static string _MailProcessingWebPath = "";

        public static string MailProcessingPath
        {
            get
            {
                // An empty string marks the path as not yet computed. It is built (and the folder
                // made) once and then reused for the lifetime of the application.
                if (_MailProcessingPath == "")
                {
                    _MailProcessingPath = WebPath.PhysicalAppPath + "MailProcessing" + System.IO.Path.DirectorySeparatorChar;
                    System.IO.Directory.CreateDirectory(_MailProcessingPath);
                }
                return _MailProcessingPath;
            }
        }

        public static string MailProcessingPathNS
        {
            get
            {
                // Removes exactly one final character: the separator appended when the path was
                // built.
                return MailProcessingPath.Substring(0, MailProcessingPath.Length - 1);
            }
        }

        public static string MailProcessingWebPath
        {
            get
            {
                if (_MailProcessingWebPath == "")
                {
                    _MailProcessingWebPath = WebPath.VirtualAppPath + "MailProcessing/";
                }
                return _MailProcessingWebPath;
            }
        }

        public static string MailProcessingWebPathNS
        {
            get
            {
                return MailProcessingWebPath.Substring(0, MailProcessingWebPath.Length - 1);
            }
        }

        public static string UserDefaultPage
        {
            get
            {
                // Adds the inbox as the "folder" query value to the user's mail page address.
                return UserInformation.UsersMailPage + "?folder=inbox";
            }
        }

        public static string MailListPageName = "frmLists.aspx";
        public static string IMPageName = "frmIMAdministration.aspx";
    }
}
