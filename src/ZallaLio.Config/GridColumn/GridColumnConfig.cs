using System;

namespace ZallaLio.Config.GridColumn
{
	/// <summary>
	/// One column of a user's contact, calendar, task or note list: which one (ID), its caption,
	/// whether it is shown and where it stands. A new column stands at its ID's place.
	/// </summary>
	[Serializable]
	public sealed class GridColumnConfig
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public bool Selected { get; set; }
		public int SortOrder { get; set; }
		public GridDataType DataType { get; set; }
		public string PrefixValue { get; set; }
		public bool IsSortable { get; set; }

		/// <summary>
		/// The column's check box on the grid setup popup, posted as chk_column_ID while checked.
		/// </summary>
		public string SelectedCheckbox
		{
			get { return string.Format("<input type=\"checkbox\" name=\"chk_column_{0}\"{1} />", ID, Selected ? " checked=\"checked\"" : ""); }
		}

		public GridColumnConfig()
		{
		}

		public GridColumnConfig(int id, string name, bool selected = false, GridDataType dataType = GridDataType.Default)
		{
			ID = id;
			Name = name;
			Selected = selected;
			SortOrder = id;
			DataType = dataType;
		}
	}
}
