using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// The colours a theme gives the LESS variables of the main style sheet (CSS colour strings).
	/// </summary>
	[Serializable]
	public class ThemeVariables
	{
		public string titleColor = "";
		public string buttonBarColor = "";
		public string linkColor = "";
	}
}
