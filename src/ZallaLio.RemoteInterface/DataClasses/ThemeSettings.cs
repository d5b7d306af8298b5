using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// A skin's overrides: whether the default theme is used, a custom style sheet and the
	/// LESS colour variables.
	/// </summary>
	[Serializable]
	public class ThemeSettings
	{
		public string uid = "";
		public bool useDefault = true;
		public bool enableCustomCss;
		public string customCssStr = "";
		public ThemeVariables variables;

		public ThemeSettings()
		{
			variables = new ThemeVariables();
		}
	}
}
