using System;

namespace ZallaLio.Config
{
	/// <summary>
	/// Possible types that data in the grid can be displayed as
	/// </summary>
	[Serializable]
	public enum GridDataType : int
	{
		/// <summary>
		/// String
		/// </summary>
		String = 0,

		/// <summary>
		/// Html encoded string
		/// </summary>
		StringHtml = 1,

		/// <summary>
		/// The data contains the url for an image to display
		/// </summary>
		Image = 2,

		/// <summary>
		/// The data is a generic number
		/// </summary>
		Number = 3,

		/// <summary>
		/// The data is a hyperlink
		/// </summary>
		Link = 4,

		/// <summary>
        /// A date and time
		/// </summary>
		DateTime = 5,

		/// <summary>
        /// A timespan
		/// </summary>
		TimeSpan = 6
	}

}
