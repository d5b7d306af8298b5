/*
 * Renders a text box for each row whose value and limits come from a comma-separated settings
 * string in the row's DataField, and marks the box invalid when the value fails the column's
 * checks. RenderedString restores the column defaults, applies the row's settings, builds the box
 * ID from the row's Key property and calls Validate, which leaves its message in Reason.
 * RenderedJavascript and RegisterClientModules read that per-row state, so they follow
 * RenderedString for the same row.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Column type for creating entry boxes with validation built in
    /// </summary>
    public class HGValidationDataColumn : HGDataColumn
    {
        /// <summary>
        /// Only Integer changes the server-side check; Integer and Double choose a client
        /// validation module, and String adds none.
        /// </summary>
        public enum InputModes
        {
            Integer,
            Double,
            String
        }

        //===========================

        //Value of the field
        public string Value = "";

        // Settings for the number field
        public int RequiredMaxValue = int.MaxValue;
        public int RequiredMinValue = int.MinValue;
        public InputModes InputMode = InputModes.String;

        // Type of data this validation box expects
        public string BaseType = "";

        // Reason of why valid or not
        public string Reason = "";

        private string clientID = "";

        // Column-level settings restored before each row is read
        private bool defaultsSaved;
        /// <summary>
        /// Filled once by the first RenderedString call and restored before every row.
        /// </summary>
        private string defaultValue;
        private int defaultMaxValue;
        private int defaultMinValue;
        private InputModes defaultInputMode;

        //=========

        public HGValidationDataColumn()
        {
        }

        public HGValidationDataColumn(string DataField, string HeaderText)
            : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
        }


        /// <summary>
        /// Returns rendered string of button cell
        /// </summary>
        /// <param name="dataItem"></param>
        /// <param name="gridname"></param>
        /// <param name="rowNum"></param>
        /// <returns></returns>
        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string retStr = string.Empty;
            string field = string.Empty;

            if (!string.IsNullOrEmpty(DataField))
            {
                field = DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString);
            }

            string keyin = string.Empty;

            keyin = DataBinder.GetPropertyValue(dataItem, "Key", DataFormatString);

            // Because these fields are reused for every row, restoring the snapshot before parsing
            // means a row that omits a setting gets the column's value, not the previous row's.
            if (!defaultsSaved)
            {
                defaultValue = Value;
                defaultMaxValue = RequiredMaxValue;
                defaultMinValue = RequiredMinValue;
                defaultInputMode = InputMode;
                defaultsSaved = true;
            }
            Value = defaultValue;
            RequiredMaxValue = defaultMaxValue;
            RequiredMinValue = defaultMinValue;
            InputMode = defaultInputMode;

            // The string is read as name=value pairs with case-insensitive names, and unknown
            // names are ignored: "value=12, requiredmaxvalue=20" sets Value to "12" and
            // RequiredMaxValue to 20.
            string[] props = field.SplitAndTrim(',');
            string[] pv;
            foreach (string t in props)
            {
                pv = t.SplitAndTrim('=');
                switch (pv[0].ToLowerInvariant())
                {
                    case "value":
                        Value = pv[1];
                        break;
                    case "requiredminvalue":
                        // int.TryParse writes 0 into the field when the text is not an integer.
                        int.TryParse(pv[1], out RequiredMinValue);
                        break;
                    case "requiredmaxvalue":
                        int.TryParse(pv[1], out RequiredMaxValue);
                        break;
                    case "inputmode":
                        try
                        {
                            // Enum.Parse here is case-sensitive, so "integer" fails and the catch
                            // keeps the restored mode.
                            InputMode = (InputModes) Enum.Parse(typeof (InputModes), pv[1]);
                        }
                        catch
                        {
                        }
                        break;
                }
            }

            clientID = "txt_column_" + keyin;

            bool isValid = Validate(dataItem);
            return String.Format("<input type=\"text\" name=\"{1}\" id=\"{1}\" value=\"{0}\" {2}> px</input>", HttpUtility.HtmlAttributeEncode(Value), HttpUtility.HtmlAttributeEncode(clientID), (isValid ? "" : "class=\"InvalidSetting\""));
        }

        public override string RenderedJavascript(object dataItem, string gridname, int rowNum)
        {
            // Reason holds the message from the last Validate call, so a tooltip is emitted only
            // when the same row's RenderedString ran just before and failed validation.
            if (Reason != "")
            {
                string keyin = string.Empty;

                keyin = DataBinder.GetPropertyValue(dataItem, "Key", DataFormatString);

                // Rebuilds the ID that RenderedString gave the box, so the tooltip is placed 15
                // pixels right of and below the box's top-left corner.
                string divid = "txt_column_" + keyin;
                return "offset = $(\"#" + HttpUtility.JavaScriptStringEncode(divid) + "\").offset(); ShowTooltipGeneric(\"" + HttpUtility.JavaScriptStringEncode(Reason) + "\", offset.left + 15, offset.top + 15);";
            }
            return "";
        }

        protected string GlobalString(string id)
        {
            if (id.IsNullOrEmpty()) 
                return "";

            return ResourceManager.GetGlobalResourceString(id);
        }

        /// <summary>
        /// Perfoms validation on this column
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        public bool Validate(object dataItem)
        {
            Reason = ""; // Clear reason
            // Only Integer mode is checked here, and only when Value passes HasValueTrimmed; other
            // modes and other values always validate.
            if (InputMode == InputModes.Integer && Value.HasValueTrimmed())
            {
                int n;
                if (!int.TryParse(Value, out n))
                {
                    Reason = GlobalString("~Validation_vmNumber");
                    return false;
                }
                else
                {
                    // The limits are inclusive: with RequiredMaxValue 100, "100" passes and "150"
                    // fails with the vmNumberLess message formatted with "100".
                    if (n > RequiredMaxValue)
                    {
                        Reason = String.Format(GlobalString("~Validation_vmNumberLess"), RequiredMaxValue.ToString());
                        return false;
                    }
                    else if (n < RequiredMinValue)
                    {
                        Reason = String.Format(GlobalString("~Validation_vmNumberGreater"), RequiredMinValue.ToString());
                        return false;
                    }
                }
            }
            
            return true;
        }

        protected void RegisterClientModules(ValidationSettings settings)
        {
            // Uses the ID from the most recent RenderedString, so the settings bind to that row's
            // box.
            settings.vcID = clientID;

            if (settings.VMs.Contains("vmNotBlank"))
            {
                settings.VMs.Remove("vmNotBlank");
            }

            if (InputMode == InputModes.Integer)
                settings.VMs.Add("vmNumber");
            else if (InputMode == InputModes.Double)
                settings.VMs.Add("vmFloat");


            // int.MinValue and int.MaxValue act as no limit, so the range modules and their
            // parameters are added only for limits changed from those defaults.
            if (RequiredMinValue != int.MinValue)
            {
                settings.VMs.Add("vmNumberGreater");
                settings.VPs["vmNumberGreater"] = RequiredMinValue;
            }

            if (RequiredMaxValue != int.MaxValue)
            {
                settings.VMs.Add("vmNumberLess");
                settings.VPs["vmNumberLess"] = RequiredMaxValue;
            }
        }
    }
}
