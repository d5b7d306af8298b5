/*
 * Shows a localized Active or Inactive label, styled by a CSS class, chosen from a boolean
 * property of the data item. That property is named by TextUrlField, and the resource keys and CSS
 * classes get defaults in the constructor that can be changed through the properties before
 * rendering.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Class to model a "status" column
    /// </summary>
    public class HGTextStatusColumn : HGDataColumn
    {
        public string TextUrlField = string.Empty;
        public string ImageUrlField = string.Empty;
        public string ImageUrlFormatString = string.Empty;
        public string ImageLinkUrlField = string.Empty;
        public bool ImageLinkOnMouseDown = false;
        public string ImageAlign = "absmiddle";
        public string SizeStr = "height:16px;width:16px";
        public bool UseSprite = true;
        public bool _fixedSize = false;
        public string ActiveGlobal { get; set; }
        public string InactiveGlobal { get; set; }
        public string ActiveCSS { get; set; }
        public string InactiveCSS { get; set; }

        //=========

        public HGTextStatusColumn(string TextUrlField)
        {
            // The header caption is looked up from the "@Status" global resource when the column
            // is constructed.
            HeaderText = ResourceManager.GetGlobalResourceString("@Status");
            HorizontalAlign = HorizontalAlign.Center;
            this.TextUrlField = TextUrlField;
           
            ActiveGlobal = "@Active";
            InactiveGlobal = "@Inactive";

            ActiveCSS = "ActiveText";
            InactiveCSS = "InactiveText";
        }

        /// <summary>
        /// Called to set the images css width and height
        /// </summary>
        /// <param name="css"></param>
        public void SetSize(string css)
        {
            _fixedSize = true;
            SizeStr = css;
        }

        /// <summary>
        /// Returns rendered string - for stuff this complex, its probably not going to be used...But maybe for exporting in the future
        /// </summary>
        /// <param name="dataItem"></param>
        /// <param name="gridname"></param>
        /// <param name="rowNum"></param>
        /// <returns></returns>
        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string retStr = string.Empty;
            string field = string.Empty;
            bool? boolVal = false;

            if (!string.IsNullOrEmpty(DataField))
            {
                field = " alt=\"" + DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString).Replace("\"", "\"\"") + "\"";
            }

            if (!string.IsNullOrEmpty(TextUrlField))
            {
                // The as cast yields null when the property is not a bool, so such values, like an
                // empty TextUrlField that leaves the initial false, render as inactive.
                boolVal = DataBinder.GetPropertyValue(dataItem, TextUrlField) as bool?;
            }

            // For example, a true value with the default settings gives a span with class
            // ActiveText around the text of the "@Active" resource.
            retStr = (boolVal.HasValue && boolVal.Value) ?
                "<span class='" + ActiveCSS + "'>" + ResourceManager.GetGlobalResourceString(ActiveGlobal) + "</span>" :
                "<span class='" + InactiveCSS + "'>" + ResourceManager.GetGlobalResourceString(InactiveGlobal) + "</span>";

            return retStr;
        }
    }
}
