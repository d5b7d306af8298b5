/*
 * Chooses a grid row's CSS class by reading a named property of the row's data item, switching
 * between two configured field names by row number.
 */
using System;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
	public class HGRowClassOverrideColumn
	{
		public string StandardField = "";
		public string AltField = "";

		public HGRowClassOverrideColumn(string StandardField, string AltField)
		{
			this.StandardField = StandardField;
			this.AltField = AltField;
		}

		public string ClassName(object dataItem, string gridname, int rowNum)
		{
			// Rows 1, 3 and 5 use AltField, while rows 0, 2 and 4 use StandardField.
			if (rowNum % 2 == 1)
			{
				if (string.IsNullOrEmpty(AltField)) 
					return "alt";
				// A null property value gives an empty class.
				return Convert.ToString(DataBinder.GetPropertyValue(dataItem, AltField));
			}
			else
			{
				if (string.IsNullOrEmpty(StandardField))
					return "";
				return Convert.ToString(DataBinder.GetPropertyValue(dataItem, StandardField));
			}
		}
	}
}
