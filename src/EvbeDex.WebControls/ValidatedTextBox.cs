/*
 * A TextBox control that keeps its validation switches and limits in ViewState, so they survive
 * postbacks, and checks its current Text against them when Validate is called. Validate may first
 * trim Text in place. It then runs the enabled checks in a fixed order (spaces, length, integer,
 * email, regex, IP, required characters, invalid characters) and returns false at the first
 * failure. The email and IP checks return their own result directly, so any checks after them are
 * skipped when they are enabled. The static ValidateIP is used both for the IP check and inside
 * the email check when the domain part is a dotted address.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

namespace EvbeDex.WebControls
{
	[DefaultProperty("Text"), ToolboxData("<{0}:ValidatedTextBox runat=server></{0}:ValidatedTextBox>")]
	public class ValidatedTextBox : System.Web.UI.WebControls.TextBox
	{
        #region Constants
        /// <summary>
        /// Pattern that Validate matches against email input; being static, it is shared by every
        /// instance.
        /// </summary>
        protected static string RegexEmailPattern = "^(([^<>()[\\]\\\\.,;:\\s@\\\"]+(\\.[^<>()[\\]\\\\.,;:\\s@\\\"]+)*)|(\\\".+\\\"))@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\])|(([a-zA-Z\\-0-9]+\\.)+[a-zA-Z]{2,}))$";
        #endregion

        #region Properties
        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckRequiredChars
        {
            get
            {
                // An unset ViewState entry reads as false, so each Check flag stays off until it
                // is assigned.
                object val = ViewState["_VTB_CheckRequiredChars"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckRequiredChars"] = value; }
        }

        public char[] RequiredChars
        {
            get
            {
                // Returns null when never assigned.
                object val = ViewState["_VTB_RequiredChars"];
                return ((val != null) ? (char[])val : null);
            }
            set { ViewState["_VTB_RequiredChars"] = value; }
        }

        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckInvalidChars
        {
            get
            {
                object val = ViewState["_VTB_CheckInvalidChars"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckInvalidChars"] = value; }
        }

        public char[] InvalidChars
        {
            get
            {
                object val = ViewState["_VTB_InvalidChars"];
                return ((val != null) ? (char[])val : null);
            }
            set { ViewState["_VTB_InvalidChars"] = value; }
        }

        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckMinTextLength
        {
            get
            {
                object val = ViewState["_VTB_CheckMinTextLength"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckMinTextLength"] = value; }
        }

        [Category("Appearance"), DefaultValue(0), Bindable(true)]
        public int MinTextLength
        {
            get
            {
                // Reads as 0 when unset, so enabling CheckMinTextLength alone accepts any length,
                // including empty text.
                object val = ViewState["_VTB_MinTextLength"];
                return ((val != null) ? ((int)val) : 0);
            }
            set { ViewState["_VTB_MinTextLength"] = value; }
        }

        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckMaxTextLength
        {
            get
            {
                object val = ViewState["_VTB_CheckMaxTextLength"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckMaxTextLength"] = value; }
        }

        [Category("Appearance"), DefaultValue(0), Bindable(true)]
        public int MaxTextLength
        {
            get
            {
                // Reads as 0 when unset, so with CheckMaxTextLength on and no limit assigned, any
                // non-empty text fails.
                object val = ViewState["_VTB_MaxTextLength"];
                return ((val != null) ? ((int)val) : 0);
            }
            set { ViewState["_VTB_MaxTextLength"] = value; }
        }

        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckIsInt
        {
            get
            {
                object val = ViewState["_VTB_CheckIsInt"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckIsInt"] = value; }
        }

        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckIsPositiveInt
        {
            get
            {
                object val = ViewState["_VTB_CheckIsPositiveInt"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckIsPositiveInt"] = value; }
        }

        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckIsEmail
        {
            get
            {
                object val = ViewState["_VTB_CheckIsEmail"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckIsEmail"] = value; }
        }

        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckRegex
        {
            get
            {
                object val = ViewState["_VTB_CheckRegex"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckRegex"] = value; }
        }

        [Category("Appearance"), DefaultValue(""), Bindable(true)]
        public string RegexPattern
        {
            get
            {
                object val = ViewState["_VTB_RegexPattern"];
                return ((val != null) ? ((string)val) : "");
            }
            set { ViewState["_VTB_RegexPattern"] = value; }
        }

        [Category("Appearance"), DefaultValue(RegexOptions.None), Bindable(true)]
        protected RegexOptions _RegexOptions = RegexOptions.None;
        public RegexOptions RegexOptions
        {
            get
            {
                object val = ViewState["_VTB_RegexOptions"];
                return ((val != null) ? ((RegexOptions)val) : _RegexOptions);
            }
            set { _RegexOptions = value; ViewState["_VTB_RegexOptions"] = value; }
        }

        [Category("Appearance"), DefaultValue(false), Bindable(true)]
        public bool CheckIP
        {
            get
            {
                object val = ViewState["_VTB_CheckIP"];
                return ((val != null) && ((bool)val));
            }
            set { ViewState["_VTB_CheckIP"] = value; }
        }

        [Category("Appearance"), DefaultValue(true), Bindable(true)]
        public bool AllowSpaces
        {
            get
            {
                // Unlike the Check flags, an unset entry reads as true, so spaces are allowed by
                // default.
                object val = ViewState["_VTB_AllowSpaces"];
                return ((val == null) || ((bool)val));
            }
            set { ViewState["_VTB_AllowSpaces"] = value; }
        }

        [Category("Appearance"), DefaultValue(true), Bindable(true)]
        public bool TrimBeforeValidate
        {
            get
            {
                // Also defaults to true when unset, so Validate trims unless this is explicitly
                // turned off.
                object val = ViewState["_VTB_TrimBeforeValidate"];
                return ((val == null) || ((bool)val));
            }
            set { ViewState["_VTB_TrimBeforeValidate"] = value; }
        }

        [Category("Appearance"), DefaultValue(""), Bindable(true)]
        public string Description
        {
            get
            {
                object val = ViewState["_VTB_Description"];
                return ((val != null) ? ((string)val) : "");
            }
            set { ViewState["_VTB_Description"] = value; }
        }
        #endregion

        #region Methods
        public static bool ValidateIP(string IP)
        {
            string[] Tokens = IP.Split('.');
            if (Tokens.Length != 4)
                return false;

            foreach (string Token in Tokens)
            {
                try
                {
                    // Any parse failure, such as an empty part from "1..2.3" or a value beyond
                    // Int32, is caught below and yields false.
                    int nVal = Convert.ToInt32(Token);
                    if ((nVal < 0) || (nVal > 255))
                        return false;
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks run in this order and stop at the first failure. Trimming happens before any
        /// check and changes Text itself, so callers see the trimmed value afterwards. Password
        /// boxes are excluded from trimming, so their value is checked exactly as entered.
        /// </summary>
        public bool Validate()
        {
            // Trim
            if (TrimBeforeValidate && (TextMode != TextBoxMode.Password))
                this.Trim();

            // Spaces
            if (!AllowSpaces && (Text.IndexOf(' ') > -1))
                return false;

            // Min Length
            if (CheckMinTextLength && (Text.Length < MinTextLength))
                return false;

            // Max Length
            if (CheckMaxTextLength && (Text.Length > MaxTextLength))
                return false;

            // Integer
            if (CheckIsInt || CheckIsPositiveInt)
            {
                try
                {
                    // Empty or non-numeric text, or a number outside the Int32 range, throws and
                    // is turned into false. CheckIsPositiveInt rejects only values below zero, so
                    // "0" passes.
                    int val = Convert.ToInt32(Text);
                    if (CheckIsPositiveInt && (val < 0))
                        return false;
                }
                catch
                {
                    return false;
                }
            }

            // Email
            if (CheckIsEmail)
            {
                // Exactly one '@' is required. "a@b@c" splits into three parts and fails, and
                // "@host.com" fails the next check because its local part is empty.
                string[] strs = Text.Split('@');
                if (strs.Length != 2)
                    return false;

                if (strs[0].Length < 1)
                    return false;

                if (ValidateIP(strs[1]))
                    return Regex.IsMatch(strs[0] + "@domain.com", RegexEmailPattern);
                else
                    return Regex.IsMatch(Text, RegexEmailPattern);
            }

            // Regex
            if (CheckRegex)
            {
                // Uses the RegexOptions property. With RegexPattern left at its empty default, the
                // match succeeds for any text.
                if(!Regex.IsMatch(Text, RegexPattern, RegexOptions))
                    return false;
            }

            // IP
            if (CheckIP)
                return ValidateIP(Text);

            // Required Chars
            if (CheckRequiredChars)
            {
                // Reached only when the email and IP checks are off, because both return early.
                // Each listed character must occur at least once in Text; for example,
                // RequiredChars {'@','.'} rejects "ab@c".
                foreach (char c in RequiredChars)
                    if (Text.IndexOf(c) == -1)
                        return false;
            }

            // Invalid Chars
            if (CheckInvalidChars)
            {
                // Fails if any listed character occurs anywhere in Text.
                foreach (char c in InvalidChars)
                    if (Text.IndexOf(c) > -1)
                        return false;
            }

            // Every enabled check has passed, or none was enabled.
            return true;
        }

        /// <summary>
        /// Overwrites Text with the trimmed value; Validate calls this automatically unless
        /// TrimBeforeValidate is off or the box is in password mode.
        /// </summary>
        public void Trim()
        {
            Text = Text.Trim();
        }
        #endregion
    }
}
