using System;

namespace ZallaLio.Config.GridColumn
{
	/// <summary>
	/// How the values of a user's list column are shown and sorted
	/// </summary>
	[Serializable]
	public enum GridDataType : int
	{
		Default = 0,
		Date = 1,
		Number = 2
	}
}
