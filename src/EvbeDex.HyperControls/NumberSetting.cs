/*
 * Text setting limited to numbers, parsed as Int32 or as double according to NumberMode, with
 * optional inclusive bounds. Int32.MinValue and Int32.MaxValue mean "no bound".
 * RegisterClientModules swaps vmNotBlank for vmNumber or vmFloat, and adds vmNumberGreater or
 * vmNumberLess, with the bound as parameter, only for a bound that differs from those markers.
 * Validate repeats the parse and bound checks on the server after the base checks. IntegerValue
 * and DoubleValue parse the same text for callers and return null when it does not parse.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Creates a NumberSetting which inherits from <see cref="TextSetting">Text Setting</see>.
    /// </summary>
    [ToolboxData("<{0}:NumberSetting runat=\"server\" />")]
    public class NumberSetting : TextSetting
    {
        public enum NumberModes
        {
            Integer,
            Double
        }

        /// <summary>
        /// Null or empty makes the Locale getter report "en-US".
        /// </summary>
        string _Locale = null;

        [Bindable(true), Category("Appearance"), DefaultValue(Int32.MinValue)]
        public int RequiredMinValue { get; set; }

        [Bindable(true), Category("Appearance"), DefaultValue(Int32.MaxValue)]
        public int RequiredMaxValue { get; set; }

        [Bindable(true), Category("Behavior"), DefaultValue(NumberModes.Integer)]
        public NumberModes NumberMode { get; set; }

        /// <summary>
        /// Culture name used only for double parsing. An unknown name makes
        /// CultureInfo.GetCultureInfo throw in DoubleValue and Validate.
        /// </summary>
        [Bindable(true), Category("Behavior"), DefaultValue("en-US")]
        public string Locale
        {
            get
            {
                if (_Locale.IsNullOrEmpty())
                {
                    return "en-US";
                }
                else
                {
                    return _Locale;
                }
            }
            set { _Locale = value; }
        }

        public NumberSetting()
            : base()
        {
            // Values are required by default, and RequiresValue can be set false to allow a blank
            // box.
            RequiresValue = true;
            RequiredMinValue = Int32.MinValue;
            RequiredMaxValue = Int32.MaxValue;
            NumberMode = NumberModes.Integer;
            Columns = 4;
        }

        public int? IntegerValue
        {
            get
            {
                int number;
                // Int32.TryParse with no culture argument uses the current culture and integer
                // styles, so "1,000" or "2.5" give null.
                bool result = Int32.TryParse(this.Text, out number);
                if (!result)
                    return null;
                else
                    return number;
            }
            set
            {
                // A null value produces an empty string, which clears the box.
                this.Text = value.ToString();
            }
        }

        public double? DoubleValue
        {
            get
            {
                double number;
                // Parses with Locale and the same number styles as Validate.
                bool result = Double.TryParse(this.Text, NumberStyles.Any, CultureInfo.GetCultureInfo(this.Locale), out number);
                if (!result)
                    return null;
                else
                    return number;
            }
            set
            {
                this.Text = value.ToString();
            }
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            // Removed from the list when the base registered it, so the number modules below take
            // its place.
            if (settings.VMs.Contains("vmNotBlank"))
            {
                settings.VMs.Remove("vmNotBlank");
            }

            if (this.NumberMode == NumberModes.Integer)
            {
                settings.VMs.Add("vmNumber");
            }
            else if (this.NumberMode == NumberModes.Double)
            {
                settings.VMs.Add("vmFloat");
            }

            // With the Int32.MinValue marker no client module is added, and the server check below
            // can never fail against it in Integer mode.
            if (this.RequiredMinValue != Int32.MinValue)
            {
                settings.VMs.Add("vmNumberGreater");
                settings.VPs["vmNumberGreater"] = this.RequiredMinValue;
            }
            if (this.RequiredMaxValue != Int32.MaxValue)
            {
                settings.VMs.Add("vmNumberLess");
                settings.VPs["vmNumberLess"] = this.RequiredMaxValue;
            }
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;
            if (!base.Validate(validationGroup, out reason))
                return false;

            if (NumberMode == NumberModes.Integer)
            {
                // Blank text skips every number check here.
                if (TextBox.Text.HasValueTrimmed())
                {
                    int val;
                    if (!(Int32.TryParse(TextBox.Text, out val)))
                    {
                        reason = string.Format(GlobalString("@Validation_Number"), GlobalString(LabelResourceID));
                        return false;
                    }
                    // Bounds are inclusive. With RequiredMaxValue 10, "10" passes and "12" fails
                    // with the NumberLessThan message, formatted with the label as {0} and 10 as
                    // {1}.
                    if (val > RequiredMaxValue)
                    {
                        reason = string.Format(GlobalString("@Validation_NumberLessThan"), GlobalString(LabelResourceID), + RequiredMaxValue);
                        return false;
                    }
                    if (val < RequiredMinValue)
                    {
                        reason = string.Format(GlobalString("@Validation_NumberGreaterThan"), GlobalString(LabelResourceID), + RequiredMinValue);
                        return false;
                    }
                }
            }
            else if (NumberMode == NumberModes.Double)
            {
                if (TextBox.Text.HasValueTrimmed())
                {
                    double val;
                    // NumberStyles.Any allows signs, group separators, currency symbols and
                    // exponents in Locale's format. Under en-US, "1,000.5" parses to 1000.5, and
                    // under de-DE, "1,5" parses to 1.5.
                    if (!Double.TryParse(TextBox.Text, NumberStyles.Any, CultureInfo.GetCultureInfo(this.Locale), out val))
                    {
                        reason = string.Format(GlobalString("@Validation_Number"), GlobalString(LabelResourceID));
                        return false;
                    }
                    // The double is compared against the Int32 bounds, so "10.5" fails a
                    // RequiredMaxValue of 10.
                    if (val > RequiredMaxValue)
                    {
                        reason = string.Format(GlobalString("@Validation_NumberLessThan"), GlobalString(LabelResourceID), + RequiredMaxValue);
                        return false;
                    }
                    if (val < RequiredMinValue)
                    {
                        reason = string.Format(GlobalString("@Validation_NumberGreaterThan"), GlobalString(LabelResourceID), + RequiredMinValue);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
