using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Allows to control rendering of BooleanField with custom formatting in ASP.NET GridView.
    ///  * Should define DataField  to set a value which render control value
    ///  * Should define parameters of the template inside of DataFormatString 
    ///  * Optional: select vertical and horizontal alignment of the content. By default is Left/Middle
    ///  * Optional: DashOnEmpty parameter determines customization of rendering results when value isn't present
    /// </summary>
    public class HGBooleanColumn : HGDataColumn
    {
        public HGBooleanColumn()
            : base()
        {
            HorizontalAlign = HorizontalAlign.Center;
            DashOnEmpty = false;
            // "{0}" inserts the checkbox markup unchanged; a custom format must keep a {0}
            // placeholder or the checkbox is dropped.
            DataFormatString = "{0}";
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="DataField">Column src field name</param>
        /// <param name="HeaderText">Column name</param>
        public HGBooleanColumn(string DataField, string HeaderText)
            : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
            // Repeats the default from this(), so HeaderText and DataField are the only effective
            // changes.
            DataFormatString = "{0}";
        }

        public HGBooleanColumn(string DataField, string HeaderText, string DataFormatString)
            : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
            this.DataFormatString = DataFormatString;
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            // Booleans, null and strings parseable as "true"/"false" (case-insensitive) become
            // disabled checkboxes placed into DataFormatString; null shows unchecked.
            object o = DataBinder.GetPropertyValue(dataItem, DataField);
            if (o is bool)
            {
                if ((bool)o)
                    return String.Format(DataFormatString, "<input type='checkbox' checked='checked' disabled='true' />");
                else
                    return String.Format(DataFormatString, "<input type='checkbox' disabled='true' />");
            }
            else if (o == null)
            {
                return String.Format(DataFormatString, "<input type='checkbox' disabled='true' />");
            }
            else if (o is string)
            {
                bool b;
                // A string that does not parse falls through and is formatted as its HTML-encoded text,
                // e.g. "yes" renders as "yes", not a checkbox.
                if (bool.TryParse((string)o, out b))
                {
                    if (b)
                        return String.Format(DataFormatString, "<input type='checkbox' checked='checked' disabled='true' />");
                    else
                        return String.Format(DataFormatString, "<input type='checkbox' disabled='true' />");
                }
            }
            // Any other type, such as an int 1, is formatted directly and shows as text rather
            // than a checkbox.
            string str = String.Format(DataFormatString, o is string ? (object)System.Web.HttpUtility.HtmlEncode((string)o) : o);

            return str;
        }
    }
}
