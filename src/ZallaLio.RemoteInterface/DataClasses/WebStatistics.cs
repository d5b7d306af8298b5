using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Summary description for WebStatistics.
	/// </summary>
	[Serializable()]
	public class WebStatistics
	{
		//				 ______________________________________________________________
		//	 _______________________________________________ METHODS AND FIELDS: -- PUBLIC FIELDS
		// ‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾‾

		public int onlineUsers = 0;
	}
}
