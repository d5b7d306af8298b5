using System;

namespace ZallaLio.Config.GlobalSettings
{
	/// <summary>
	/// Exchange Web Services: after how many days its stored synchronization data is cleaned.
	/// </summary>
	[Serializable]
	public class EWSSettings
	{
		public int DaysToAutoClean = 30;
	}
}
