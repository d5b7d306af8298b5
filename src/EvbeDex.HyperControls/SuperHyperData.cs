/*
 * Plain data shapes for a grid payload: a page of rows, each holding per-column values and URLs,
 * plus a total row count, checked row ids and extra script.
 */
namespace EvbeDex.HyperControls
{
	public class SuperHyperData
	{
		public SuperHyperRow[] rows;
		public string[] checkedRows;
		public int totalRows;
		public string dirtyKey;
		public string labelText;
		public string additionalJavascript;
	}

	public class SuperHyperRow
	{
		public string uid;
		public int rowNumber;
		public bool d = false;
		public bool n = false;
		public SuperHyperColumn[] columns;
		public string[] urls;
	}


	public class ColumnWidth
	{
		public int min;
		public int max;
		public int width;
		public bool percent;
		public bool locked;
	}
	
	public class SuperHyperColumn
	{
		public string v;
		public string c;
	}
}
