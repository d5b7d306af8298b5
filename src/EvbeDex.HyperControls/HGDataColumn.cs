using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Used in the HyperGrid control
    /// </summary>
    public class HGDataColumn
    {
        /// <summary>
        /// This is set internally by the grid
        /// </summary>
        public HyperGrid HGGrid = null;

        #region Common Properties ---

        /// <summary>
        /// Gets/sets whether this column is visible
        /// </summary>
        public bool Visible = true;

        /// <summary>
        /// The caption displayed above the column
        /// </summary>
        public string HeaderText = String.Empty;

        /// <summary>
        /// What to call the foot for this column if it needs to be ouputted in js
        /// </summary>
        public string FooterText = String.Empty;

        /// <summary>
        /// The column that this column in tied to
        /// </summary>
        public string DataField = String.Empty;

        /// <summary>
        /// Format string to apply to this column
        /// </summary>
        public string DataFormatString;

        public bool LockedWidth;

        /// <summary>
        /// Bool toggle for encoding html
        /// </summary>
        public bool HtmlEncode;

        /// <summary>
        /// If true, whitespace will be preserved with this column
        /// </summary>
        public bool NoWrap = false;

        /// <summary>
        /// If true, sorting is enabled on this column
        /// </summary>
        public bool SortingEnabled = false;

        /// <summary>
        /// String to use when displaying a dash on a empty cell
        /// </summary>
        public string DashString = "-";

        /// <summary>
        /// If true, dash will be displayed when empty string is the result of column binding
        /// </summary>
        public bool DashOnEmpty = false;

        /// <summary>
        /// If true, will insert wbrs into text to help cells to size evenly
        /// </summary>
        public bool InsertWBRs = false;

        /// <summary>
        /// The css class for this column
        /// </summary>
        public string CssClass = String.Empty;

        /// <summary>
        /// Horizontal alignment of the column
        /// </summary>
        public HorizontalAlign HorizontalAlign;

        /// <summary>
        /// Width of the column that the grid will try to render with if there is room.  This is a legacy property - use MinWidth and MaxWidth for more control over the output.
        /// </summary>
        [Obsolete("Replace with MinWidth and MaxWidth")]
        public Unit DesiredWidth = new Unit(100, UnitType.Pixel);

        /// <summary>
        /// Minimum width for a column
        /// </summary>
        public Unit MinWidth = new Unit(100, UnitType.Pixel);

        /// <summary>
        /// Maximum width for a column
        /// </summary>
        public Unit MaxWidth = new Unit(0, UnitType.Pixel);

        /// <summary>
        /// Width of the column
        /// </summary>
        public Unit Width = new Unit(0, UnitType.Pixel);

        /// <summary>
        /// Set the DataField and HeaderText fields
        /// </summary>
        /// <param name="DataField"></param>
        /// <param name="HeaderText"></param>
        public HGDataColumn(string DataField, string HeaderText) : this()
        {
            this.DataField = DataField;
            this.HeaderText = HeaderText;
        }

        /// <summary>
        /// Performs simple initialization
        /// </summary>
        public HGDataColumn()
        {
        }

        #endregion


        #region Sorting Stuff

        /// <summary>
        /// What to use when sorting in ascending order (defaults to columnName asc)
        /// </summary>
        public string SortOrderAsc = String.Empty;

        /// <summary>
        /// What to use when sorting in descending order (defaults to columnName desc)
        /// </summary>
        public string SortOrderDesc = String.Empty;

        /// <summary>
        /// The default sort order for when the column is first clicked on in the grid (defaults to the ascending order)
        /// </summary>
        public string SortOrderDefault = String.Empty;

        /// <summary>
        /// Enables sorting on the column with the default column name for sort asc and desc and to use asc on first click
        /// </summary>
        public HGDataColumn EnableSorting()
        {
            EnableSorting(DataField, String.Concat(DataField, " desc"), DataField);

            return this;
        }

        /// <summary>
        /// Enables sorting on the specified sort asc or sort desc column and to use asc on first click
        /// </summary>
        /// <param name="asc"></param>
        /// <param name="desc"></param>
        public HGDataColumn EnableSorting(string asc, string desc)
        {
            EnableSorting(asc, desc, asc);

            return this;
        }

        /// <summary>
        /// Enables sorting on the grid and assing sort cols and grid onclick
        /// </summary>
        /// <param name="asc"></param>
        /// <param name="desc"></param>
        /// <param name="defaultOnFirstClick"></param>
        public HGDataColumn EnableSorting(string asc, string desc, string defaultOnFirstClick)
        {
            SortingEnabled = true;
            SortOrderAsc = asc;
            SortOrderDesc = desc;
            SortOrderDefault = defaultOnFirstClick;

            if (String.IsNullOrEmpty(asc) && String.IsNullOrEmpty(desc))
            {
                SortingEnabled = false;
            }

            return this;
        }

        /// <summary>
        /// Allows setting the asc, desc and defalt first click with one string.  To disable sort set to empty string
        /// </summary>
        public string AutoSort
        {
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    SortingEnabled = false;
                }
                else
                {
                    SortingEnabled = true;
                    SortOrderAsc = value;
                    SortOrderDesc = value + " desc";
                    SortOrderDefault = SortOrderAsc;
                }
            }
        }

        #endregion

        #region Render Methods ---

        /// <summary>
        /// Returns any javascript code needed to run at pre-grid render
        /// </summary>
        /// <returns></returns>
        public virtual string RenderedJavascriptPre(string gridname)
        {
            return "";
        }

        /// <summary>
        /// Returns any javascript code needed to run at post-grid render
        /// </summary>
        /// <returns></returns>
        public virtual string RenderedJavascriptPost(string gridname)
        {
            return "";
        }

        /// <summary>
        /// Returns code to be used in place of data binding the cell
        /// </summary>
        /// <param name="dataItem"></param>
        /// <param name="gridname"></param>
        /// <param name="rowNum"></param>
        /// <returns></returns>
        public virtual string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string res = string.Empty;

            if (!string.IsNullOrEmpty(DataField))
            {
                if (DataField.StartsWithInvariant("cf_"))
                {
                    // The value of the custom field may be available in this datagrid (all custom fields are available from AccountIndex
                    Dictionary<int, string> customValues = (Dictionary<int, string>)DataBinder.GetPropertyValue(dataItem, "CustomFields");
                    int customFieldSetupID = DataField.Remove(0, 3).ToInt32();

                    if (customValues.ContainsKey(customFieldSetupID))
                    {
                        res = customValues[customFieldSetupID];
                    }
                    else
                    {
                        res = "-";
                    }
                }
                else
                {
                    res = DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString);
                }
            }

            if (DashOnEmpty && string.IsNullOrEmpty(res))
            {
                res = DashString;
            }

            if (HtmlEncode)
            {
                res = HttpUtility.HtmlEncode(res);
            }

            if (InsertWBRs)
            {
                res = TextHelper.InsertWBRsIntoHtml(res, 30);
            }

            return res;
        }

        /// <summary>
        /// Returns any Javascript needed to draw special things in the cell
        /// </summary>
        /// <param name="dataItem"></param>
        /// <param name="gridname"></param>
        /// <param name="rowNum"></param>
        /// <returns></returns>
        public virtual string RenderedJavascript(object dataItem, string gridname, int rowNum)
        {
            return "";
        }

        /// <summary>
        /// Returns a valid url for the grid
        /// </summary>
        /// <param name="NavigateUrl"></param>
        /// <returns></returns>
        protected string CleanUrl(string NavigateUrl)
        {
            NavigateUrl = NavigateUrl ?? string.Empty;

            if (NavigateUrl.StartsWith("~/") && HttpContext.Current != null)
            {
                try
                {
                    string appPath = HttpContext.Current.Request.ApplicationPath;
                    if (!appPath.StartsWith("/"))
                    {
                        appPath = "/" + appPath;
                    }

                    if (!appPath.EndsWith("/"))
                    {
                        appPath += "/";
                    }

                    if (NavigateUrl.Length == 2)
                    {
                        NavigateUrl = appPath;
                    }
                    else
                    {
                        NavigateUrl = appPath + NavigateUrl.Substring(2);
                    }
                }
                catch
                {
                }
            }
            return NavigateUrl;
        }
        #endregion
    }
}
