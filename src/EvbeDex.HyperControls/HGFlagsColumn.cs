using System;
using System.Linq;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Row flags, not a cell: each boolean field that is true for a row adds its name, in lower
    /// case, to the row's classes ("isnew", "isdeleted").
    /// </summary>
    public class HGFlagsColumn : HGDataColumn
    {
        public string[] FlagFields;

        public HGFlagsColumn(params string[] flagFields)
        {
            FlagFields = flagFields;
            Visible = false;
        }

        public string RowClasses(object dataItem)
        {
            return string.Join(" ", FlagFields.Where(f => IsTrue(DataBinder.GetPropertyValue(dataItem, f))).Select(f => f.ToLowerInvariant()));
        }

        private static bool IsTrue(object value)
        {
            bool flag;
            return value != null && value != DBNull.Value && Boolean.TryParse(value.ToString(), out flag) && flag;
        }
    }
}
