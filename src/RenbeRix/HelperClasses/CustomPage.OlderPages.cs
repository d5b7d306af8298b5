using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.UI;
using EvbeDex.WebControls;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// The members the pages written against the older root CustomPage use: its global string ids,
    /// chart sizes, input validation and return paths, and the error and title texts they set.
    /// </summary>
    public partial class CustomPage
    {
        public const string GLOBAL_Back                         = "@Back";
        public const string GLOBAL_Cancel                       = "@Cancel";
        public const string GLOBAL_ClickToEditItem              = "@ClickToEditItem";
        public const string GLOBAL_Count                        = "@Count";
        public const string GLOBAL_Delete                       = "@delete";
        public const string GLOBAL_Remove                       = "@remove";
        public const string GLOBAL_GeneralPageError             = "@GeneralPageError";
        public const string GLOBAL_IMAP                         = "@IMAP";
        public const string GLOBAL_LDAP                         = "@LDAP";
        public const string GLOBAL_Item                         = "@Item";
        public const string GLOBAL_Next                         = "@Next";
        public const string GLOBAL_POP                          = "@POP";
        public const string GLOBAL_Save                         = "@Save";
        public const string GLOBAL_SMTP                         = "@SMTP";
        public const string GLOBAL_Refresh                      = "@Refresh";
        public const string GLOBAL_SettingsSaved                = "@SettingsSaved";
        public const string GLOBAL_FailedToSaveSettings         = "@FailedToSaveSettings";
        public const string GLOBAL_RowCounter                   = "@RowCounter";
        public const string GLOBAL_Minute                       = "@Minute";
        public const string GLOBAL_Minutes                      = "@Minutes";
        public const string GLOBAL_Seconds                      = "@Seconds";
        public const string GLOBAL_Enabled                      = "@Enabled";
        public const string GLOBAL_ErrorInvalidInput            = "@ErrorInvalidInput";
        public const string GLOBAL_ChooseAnAction               = "@ChooseAnAction";
        public const string GLOBAL_NA                           = "@NA";
        public const string GLOBAL_Go                           = "@Go";
        public const string GLOBAL_OK                           = "@OK";
        public const string GLOBAL_MB                           = "@MB";
        public const string GLOBAL_KB                           = "@KB";
        public const string GLOBAL_Ellipsis                     = "@...";
        public const string GLOBAL_Print                        = "@Print";
        public const string GLOBAL_Finish                       = "@Finish";
        public const string GLOBAL_Subject                      = "@Subject";
        public const string GLOBAL_EmailAddress                 = "@EmailAddress";
        public const string GLOBAL_FullName                     = "@FullName";
        public const string GLOBAL_Password                     = "@Password";
        public const string GLOBAL_Days                         = "@Days";

        /// <summary>
        /// QueryKey used to keep track of the original page we should return to.
        /// This value will be URL-Encoded
        /// </summary>
        protected const string QueryKey_ReturnPath = "ReturnPath";

        public Size GLOBALDATA_ReportChartSize
        {
            get { return new Size(450, 170); }
        }

        /// <summary>
        /// HTML Color used as the background of all charts
        /// </summary>
        public static string ChartBackgroundColor
        {
            get { return "#FFFFFF"; }
        }

        private static string _ApplicationFullVersion;

        /// <summary>
        /// The full version of the application, with dots between major, minor, build and revision.
        /// </summary>
        public static string ApplicationFullVersion
        {
            get
            {
                if (_ApplicationFullVersion == null)
                    _ApplicationFullVersion = Assembly.GetExecutingAssembly().GetName(false).Version.ToString(4);
                return _ApplicationFullVersion;
            }
        }

        /// <summary>
        /// The message of a failed action, as the older pages set and test it: it is the failure
        /// message the master shows.
        /// </summary>
        public string ErrorText
        {
            get { return ResultFailure ?? string.Empty; }
            set { ResultFailure = value; }
        }

        /// <summary>
        /// The title of the window's top bar, as a popup page sets it beside its PageTitle.
        /// </summary>
        public string TopTitle
        {
            get { return (string)ViewState["___TopTitle"] ?? string.Empty; }
            set { ViewState["___TopTitle"] = value; }
        }

        /// <summary>
        /// The title of the page that is showing on the Panel.
        /// </summary>
        public string InternalTitle
        {
            get { return (string)ViewState["___InternalTitle"] ?? string.Empty; }
            set { ViewState["___InternalTitle"] = value; }
        }

        /// <summary>
        /// Text to be placed in the footer of the page.
        /// </summary>
        public string FooterContent = string.Empty;

        /// <summary>
        /// Markup the skin's header control puts in the page's head.
        /// </summary>
        public string HeadItems = string.Empty;

        #region Input validation methods
        /// <summary>
        /// Recursively searches a Control's child controls for all controls of a type
        /// </summary>
        protected void GetControls(ref ArrayList list, Control c)
        {
            foreach (Control child in c.Controls)
            {
                list.Add(child);
                GetControls(ref list, child);
            }
        }

        /// <summary>
        /// Validates the given ValidatedTextBoxes. All failed boxes are gathered into one message;
        /// a box with no Description is named from its ID ("txtFirstName" gives "First Name").
        /// </summary>
        public virtual bool VerifyInput(params ValidatedTextBox[] TextBoxes)
        {
            StringBuilder message = new StringBuilder();
            message.AppendFormat("{0}<br>", GlobalString("HelperClasses.CustomPage_PleaseCorrectFollowing"));
            int errorCount = 0;
            foreach (ValidatedTextBox box in TextBoxes)
            {
                if (!box.Validate())
                {
                    if (errorCount > 0)
                        message.Append(", <br>");

                    if (box.Description != null && box.Description.Length > 0)
                    {
                        message.Append(box.Description);
                    }
                    else if (box.ID.StartsWith("txt") && box.ID.Length >= 4)
                    {
                        message.Append(box.ID[3]);
                        for (int i = 4; i < box.ID.Length; i++)
                        {
                            if (char.IsUpper(box.ID[i]))
                                message.Append(' ');
                            message.Append(box.ID[i]);
                        }
                    }
                    else
                    {
                        message.Append(box.ID);
                    }
                    errorCount++;
                }
            }
            if (errorCount > 0)
            {
                ResultFailure = message.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates EVERY ValidatedTextBox on the page
        /// </summary>
        public virtual bool VerifyInput()
        {
            ArrayList aList = new ArrayList();
            ArrayList cList = new ArrayList();

            GetControls(ref cList, this);

            foreach (Control c in cList)
            {
                if (c is ValidatedTextBox)
                    aList.Add(c);
            }
            return VerifyInput((ValidatedTextBox[])aList.ToArray(typeof(ValidatedTextBox)));
        }
        #endregion

        /// <summary>
        /// The link with its ReturnPath query value replaced by returnPath (URL-encoded), so that the
        /// linked page can send the user back there.
        /// </summary>
        public string AppendReturnPath(string linkedPageUrlAndQuery, string returnPath)
        {
            return UrlHelper.SetQuerystringValue(linkedPageUrlAndQuery, QueryKey_ReturnPath, returnPath, true);
        }

        public string PageFilename
        {
            get { return Path.GetFileName(Request.Url.AbsolutePath); }
        }

        public string PageFilenameAndQuery
        {
            get { return PageFilename + Request.Url.Query; }
        }
    }
}
