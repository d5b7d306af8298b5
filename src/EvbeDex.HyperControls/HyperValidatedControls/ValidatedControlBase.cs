/*
 * An abstract panel base for validated input controls that ties server-side state to a client-side
 * validation script. OnInit runs the subclass's CreateControls and then marks the control
 * initialized. Render, unless ReadOnly is set, fills a ValidationSettings object through the
 * subclass's RegisterClientModules and registers startup scripts that hand the serialized settings
 * to `$vc`. It then renders the panel normally. Labels and validation messages are resolved
 * through GlobalString, where a leading "@" or "~" picks a global resource and any other ID gets a
 * page-derived prefix.
 */
using System;
using System.Linq;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvbeDex.Common;
using System.Web.Script.Serialization;

namespace EvbeDex.HyperControls.HyperValidatedControls
{
    public abstract class ValidatedControlBase : System.Web.UI.WebControls.Panel
    {
        /// <summary>
        /// Set by Focus and passed to `$vc` in Render as a lowercase "true" or "false".
        /// </summary>
        protected bool isFocused;
        /// <summary>
        /// Becomes true only after OnInit has run CreateControls.
        /// </summary>
        protected bool _initialized = false;

        /// <summary>
        /// A plain field, not kept in ViewState, so it must be set during the same request before
        /// Render. When it is true, Render adds the tab-switch and isPostBack scripts.
        /// </summary>
        public bool RecentlyValidated; // used for client side modules


        /// <summary>
        //    assigns values to the javascript class module
        /// </summary>
        protected abstract void RegisterClientModules(ValidationSettings settings);


        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Behavior")]
        public string ValidationGroup { get; set; }


        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Bindable(true)]
        public virtual bool ReadOnly
        {
            get
            {
                // A missing ViewState entry yields null, so the default is false.
                return (bool)(ViewState["__readOnly"] ?? false);
            }
            set
            {
                ViewState["__readOnly"] = value;
            }
        }

        /// <summary>
        /// By default every control passes; subclasses override this to do real checks.
        /// </summary>
        public virtual bool Validate(string validationGroup)
        {
            return true;
        }



        public bool Validate()
        {
            // An empty group matches every control in IsInValidationGroup.
            return Validate("");
        }




        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Behavior")]

        public string LabelText { get; set; }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.DefaultValue("")]
        public string LabelResourceID
        {
            get
            {
                return _LabelResourceID;
            }
            set
            {
                _LabelResourceID = value;
                // The label text is resolved at the moment the ID is set. An ID without "@" or "~"
                // goes through GetPageResourceString, which reads this.Page.
                LabelText = GlobalString(value);
            }
        }

        private string _LabelResourceID
        {
            get;
            set;
        }


        public virtual string GetClientIDForFocus()
        {
            // Uses the first child control's ClientID, or an empty string when there are no
            // children.
            if (this.Controls.Count > 0)
                return this.Controls[0].ClientID;
            else
                return "";
        }



        public static void DoFocus(System.Web.UI.Control ctrl)
        {
            // The fixed "focus" key means only the first DoFocus call per page type in a request
            // registers its script.
            ScriptManager.RegisterStartupScript(ctrl.Page, ctrl.Page.GetType(), "focus",
               "$('#" + ctrl.ClientID + "').focus();\r\n", true);
        }

        /// <summary>
        /// Calling this focus will do nothing by itself. You need to pass the control to the DoFocus method.
        /// </summary>
        /// <remarks></remarks>
        public virtual void Focus()
        {
            isFocused = true;
        }

        protected virtual void CreateControls()
        {
        }



        public bool IsInValidationGroup(string validationGroup)
        {
            // If validation group is blank, this control is in it
            if (validationGroup.IsNullOrEmpty()) return true;

            // If this control doesn't have one set, it is not in that validation group
            if (ValidationGroup.IsNullOrEmpty()) return false;

            // Return true if it is part of the group
            foreach (string group in ValidationGroup.SplitAndTrim(','))
            {
                // Example: with ValidationGroup "Main, Popup", a request for "Popup" splits into
                // "Main" and "Popup" and returns true on the second entry.
                if (group.EqualsInvariant(validationGroup))
                    return true;
            }

            return false;
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            var settings = new ValidationSettings();
            settings.lt = LabelText;
            // A read-only control emits no client validation scripts at all.
            if (this.ReadOnly == false)  // if we are using validation customization lets also register client modules
            {
                RegisterClientModules(settings);
                if (RecentlyValidated == true)
                {
                    // The key is per page type, so many controls together still register this
                    // script once.
                    ClientScriptProxy.Current.RegisterStartupScript(Page, Page.GetType(), "SelectTab",
                       "Sys.Application.add_init(function() {if (self.valSwitchTab) self.valSwitchTab();});"
                       , true);

                    ClientScriptProxy.Current.RegisterStartupScript(Page, Page.GetType(), "ValidationSettingsPostback",
                        "modules['isPostBack']=" + Page.IsPostBack.ToString().ToLower() + ";"
                        , true);

                }
                var serializer = new JavaScriptSerializer();


                // Client scripts are emitted only if the subclass set vcID and added at least one
                // module name.
                if (settings.vcID.HasValue() && settings.VMs.Count > 0)
                {
                    foreach (var vfm in settings.VMs.ToList())
                    {
                        // Example: module "Required" looks up "~~Validation_Required".
                        // GlobalString strips one "~" and fetches the global resource
                        // "~Validation_Required".
                        ClientScriptProxy.Current.RegisterStartupScript(Page, Page.GetType(), vfm,
                            "modules['" + vfm + "_txt']='" + GlobalString("~~Validation_" + vfm) + "';\r\n", true);
                    }
                    string metadata = serializer.Serialize(settings);
                    // The key includes ClientID, so each control registers its own initializer.
                    ClientScriptProxy.Current.RegisterStartupScript(Page, Page.GetType(), this.ClientID + "_startup",
                        "$(function() {$vc(" + metadata + "," + isFocused.ToString().ToLower() + ");});\r\n", true);
                }
            }
            // Script registration happens first, then the panel and its children render.
            base.Render(writer);
        }




        /// <summary>
        /// Public and static, so a change affects every instance. GetPageResourceString strips this
        /// prefix from the page's base type name.
        /// </summary>
        public static string BaseNamespace = "RenbeRix.";

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Children are created after base initialization, so ViewState and postback data can
            // reach them later in the lifecycle.
            CreateControls();
            _initialized = true;
        }



        //-------Resource Methods-----//
        protected string GlobalString(string id)
        {
            if (id.IsNullOrEmpty()) return "";
            // An "@" ID is passed whole; a "~" ID loses only its first character.
            if (id.StartsWithInvariant("@"))
                return ResourceManager.GetGlobalResourceString(id);
            else if (id.StartsWithInvariant("~"))
                return ResourceManager.GetGlobalResourceString(id.Substring(1));
            return GetPageResourceString(id);

        }

        private string GetPageResourceString(string ID)
        {
            //Page ID is:  ASP.smartwebadmin_dnn_login_ascx  so our base prefix should be  RenbeRix._login (strip off the module string)
            string prefix = this.Page.GetType().BaseType.ToString();
            // The page's base type RenbeRix.Login gives the prefix "Login", so id "Name" looks up
            // "Login_Name".
            if (prefix.StartsWith(BaseNamespace))
                prefix = prefix.Substring(BaseNamespace.Length);
            return ResourceManager.GetGlobalResourceString(string.Format("{0}_{1}", prefix, ID), string.Format("{0}_", prefix));
        }



        protected string VirtualAppPath
        {
            get
            {
                string path = string.Empty;
                if (HttpContext.Current != null && HttpContext.Current.Request != null)
                {
                    string s = HttpContext.Current.Request.ApplicationPath;
                    // Normalizes the path to start and end with "/", so "app" becomes "/app/" and
                    // "/" stays "/". Without an HttpContext the result is empty.
                    if (!s.StartsWith("/"))
                        s = "/" + s;
                    if (!s.EndsWith("/"))
                        s += "/";
                    path = s;
                }
                return path;
            }
        }
    }
}
