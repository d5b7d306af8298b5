/*
 * Extends the Telerik rich-text editor with a toolbar dropdown that pastes a chosen variable, plus
 * an optional dropdown that translates editor content through Google's language script. OnInit
 * resets Variables to an empty dictionary; the page fills it, directly or from a SetupVariables
 * handler that OnLoad and ShowVariables raise unless VariablesSetup is true. On the first request
 * (not a postback), OnLoad adds the variables group when there are entries, and the translate
 * group when translation is enabled with two or more cultures. Both dropdowns rely on the client
 * function RadEditorClientCommand, which is registered on every load and wired as the command
 * handler in OnInit.
 */
namespace RenbeRix.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;

    using EvbeDex.Common;

    using Telerik.Web.UI;

    /// <summary>
    /// Extension of RadEditor that allows for injecting variables and language translation
    /// </summary>
    public class RadEditorEx : RadEditor
    {
        /// <summary>
        /// Variables dropdown
        /// </summary>
        private EditorDropDown variableDropdown;

        /// <summary>
        /// Available variables
        /// </summary>
        public Dictionary<string, string> Variables { get; set; }

        /// <summary>
        /// Defines an explicit width for the variables dropdown
        /// </summary>
        public string VariablesDropDownWidth { get; set; }

        /// <summary>
        /// Defines an explicit width for the variables popup
        /// </summary>
        public string VariablesPopupWidth { get; set; }

        /// <summary>
        /// Defines an explicit height for the variables popup
        /// </summary>
        public string VariablesPopupHeight { get; set; }

        /// <summary>
        /// Determines if variables dropdown should be visible
        /// </summary>
        public bool HideVariablesDropDown
        {
            get
            {
                // An unset entry is stored as false on first read, so the cast below never meets
                // null.
                if ((this.ViewState["RadEditorEx_HideVariablesDropDown"] == null))
                {
                    this.ViewState["RadEditorEx_HideVariablesDropDown"] = false;
                }

                return (bool)this.ViewState["RadEditorEx_HideVariablesDropDown"];
            }

            set
            {
                this.ViewState["RadEditorEx_HideVariablesDropDown"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the variables have been set up
        /// </summary>
        public bool VariablesSetup
        {
            get
            {
                // Nothing in this class sets this to true; a page sets it to keep SetupVariables
                // from being raised.
                if ((this.ViewState["RadEditorEx_VariablesSetup"] == null))
                {
                    this.ViewState["RadEditorEx_VariablesSetup"] = false;
                }

                return (bool)this.ViewState["RadEditorEx_VariablesSetup"];
            }

            set
            {
                this.ViewState["RadEditorEx_VariablesSetup"] = value;
            }
        }

        /// <summary>
        /// Indicates whether or not it supports translation
        /// </summary>
        public bool EnableTranslation = true;

        /// <summary>
        /// Gets or sets the list of translation cultures
        /// </summary>
        public List<System.Globalization.CultureInfo> TranslationCultures = new List<System.Globalization.CultureInfo>();

        /// <summary>
        /// SetupVariables event
        /// </summary>
        public event EventHandler SetupVariables;

        /// <summary>
        /// Base OnInit event
        /// </summary>
        /// <param name="e">Arguments</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Anything assigned to Variables before init is discarded, so entries must be added
            // after this point, for example in a SetupVariables handler.
            Variables = new Dictionary<string, string>();
            // Each default applies only when the value is blank; a width of "200px" set in markup
            // is kept.
            if (string.IsNullOrEmpty(VariablesDropDownWidth))
            {
                VariablesDropDownWidth = "100px";
            }

            if (string.IsNullOrEmpty(VariablesPopupHeight))
            {
                VariablesPopupHeight = "100px";
            }

            if (string.IsNullOrEmpty(VariablesPopupWidth))
            {
                VariablesPopupWidth = "150px";
            }

            // Replaces any client handler the page set, routing toolbar commands to the script
            // registered in OnLoad.
            OnClientCommandExecuting = "RadEditorClientCommand";
        }

        /// <summary>
        /// Base OnLoad event
        /// </summary>
        /// <param name="e">Arguments</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EmitVariablesHandlerJavascript();
            // A new dropdown is made on every load, replacing one that ShowVariables may have
            // created before.
            this.variableDropdown = new EditorDropDown("VariableDropDown") { Text = ResourceManager.GetGlobalResourceString("@Variables") };
            // On a postback, no tool group is added by this method.
            if (!this.Page.IsPostBack)
            {
                if (!HideVariablesDropDown)
                {
                    // Raised only when a handler is attached and VariablesSetup is still false.
                    if (this.SetupVariables != null && !VariablesSetup)
                    {
                        this.SetupVariables(this, e);
                    }

                    // With no variables, no tool group is added and the dropdown stays off the
                    // toolbar.
                    if (Variables.Count > 0)
                    {
                        var toolgroup = new EditorToolGroup();
                        Tools.Add(toolgroup);
                        variableDropdown.Attributes["width"] = VariablesDropDownWidth;
                        variableDropdown.Attributes["popupwidth"] = VariablesPopupWidth;
                        variableDropdown.Attributes["popupheight"] = VariablesPopupHeight;
                        toolgroup.Tools.Add(variableDropdown);
                        // Sorted by display text: {"{d}":"Date","{n}":"Name"} lists Date before
                        // Name. Each item shows the value and carries the key, and the key is what
                        // gets pasted.
                        Variables = Variables.OrderBy(v => v.Value).ToDictionary(v => v.Key, v => v.Value);
                        foreach (var vars in Variables)
                        {
                            variableDropdown.Items.Add(vars.Value, vars.Key);
                        }

                        variableDropdown.Visible = !HideVariablesDropDown;
                    }
                }
                else
                {
                    variableDropdown.Visible = false;
                }

                // At least two cultures are needed; with just one, no translate tool is added.
                if (EnableTranslation && TranslationCultures.Count > 1)
                {
                    var translateToolGroup = new EditorToolGroup();
                    Tools.Add(translateToolGroup);
                    var translateTool = new EditorDropDown("TranslateTool") { Text = "Google Translate" };
                    translateTool.Attributes["width"] = "130";
                    translateTool.Attributes["itemsperrow"] = "1";
                    translateTool.Attributes["popupwidth"] = "160px";
                    translateTool.Attributes["popupheight"] = "100px";
                    translateToolGroup.Tools.Add(translateTool);
                    foreach (var culture in TranslationCultures)
                    {
                        // Shows the culture's display name and sends its two-letter code as the
                        // target language, for example "fr" for French.
                        translateTool.Items.Add(new EditorDropDownItem(culture.DisplayName, culture.TwoLetterISOLanguageName));
                    }
                }
            }
        }

        /// <summary>
        /// Emits the variables handler javascript
        /// </summary>
        private void EmitVariablesHandlerJavascript()
        {
            // Variable picks paste the item's value at the cursor and cancel the default command;
            // translate picks translate the selection, or the whole content when nothing is
            // selected, from an empty source language, and on success replace the selection or the
            // whole HTML, leaving content unchanged on error.
            var jsCode = @"
			function RadEditorClientCommand(sender, eventArgs) {
				var name = eventArgs.get_name();
				var val = eventArgs.get_value();
				if (name == 'VariableDropDown') {
					sender.pasteHtml(val);
					eventArgs.set_cancel(true);
				}
                else if (name == 'TranslateTool') {
                    var language = val;
                    var tool = sender.getToolByName('TranslateTool');
                    var hasSelection = true;
                    var html = sender.getSelectionHtml().trim();
                    if (!html)
                    {
                        html = sender.get_html(true); 
                        hasSelection = false;
                    }
                    google.language.translate(html, """", language, function(result) 
                    {
                        if (!result.error) 
                        {
                           currentSelectedHtml = result.translation;
                           if (hasSelection) sender.pasteHtml(currentSelectedHtml);
                           else sender.set_html(currentSelectedHtml);
                         }
                    });
                    eventArgs.set_cancel(true); 
                }
			}";

            // Uses the same condition as the translate tool in OnLoad, so the loader script is
            // added only when that tool can exist; the request's scheme is reused for the script
            // URL.
            if (EnableTranslation && TranslationCultures.Count > 1)
            {
                string protocol = HttpContext.Current.Request.IsSecureConnection ? "https" : "http";
                ScriptManager.RegisterClientScriptBlock(this.Page, this.GetType(), "GoogleLanguages", "<script type=\"text/javascript\" src=\"" + protocol + "://www.google.com/jsapi\"></script><script type=\"text/javascript\">google.load(\"language\", \"1\");</script>", false);
            }

            // Registered under a fixed type and key, so a second editor of this type on the same
            // page does not add a second copy.
            ScriptManager.RegisterClientScriptBlock(Page, GetType(), "HandleVariablesDropdown", jsCode, true);
        }

        /// <summary>
        /// Shows variables
        /// </summary>
        public void ShowVariables()
        {
            // Covers a call made before OnLoad has created the dropdown.
            if (variableDropdown == null)
            {
                variableDropdown = new EditorDropDown("VariableDropDown") { Text = ResourceManager.GetGlobalResourceString("@Variables") };
            }
            // Unlike OnLoad, this path checks neither postback nor HideVariablesDropDown.
            variableDropdown.Visible = true;

            // Same guard as OnLoad, so a handler already counted as done through VariablesSetup is
            // not raised again.
            if (this.SetupVariables != null && !VariablesSetup)
            {
                this.SetupVariables(this, EventArgs.Empty);
            }

            // Every call adds another tool group, so calling this more than once gives duplicate
            // groups. If OnLoad has not yet run, the dropdown is created above.
            if (Variables.Count > 0)
            {
                var toolgroup = new EditorToolGroup();
                Tools.Add(toolgroup);
                variableDropdown.Attributes["width"] = VariablesDropDownWidth;
                variableDropdown.Attributes["popupwidth"] = VariablesPopupWidth;
                variableDropdown.Attributes["popupheight"] = VariablesPopupHeight;
                toolgroup.Tools.Add(variableDropdown);
                Variables = Variables.OrderBy(v => v.Value).ToDictionary(v => v.Key, v => v.Value);
                foreach (var vars in Variables)
                {
                    variableDropdown.Items.Add(vars.Value, vars.Key);
                }
            }
        }
    }
}
