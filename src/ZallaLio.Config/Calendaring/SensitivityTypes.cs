namespace ZallaLio.Config.Calendaring
{
	/// <summary>
	/// An event's sensitivity, numbered as ActiveSync's Sensitivity element.
	/// </summary>
	public enum SensitivityTypes
	{
		Normal = 0,
		Personal = 1,
		Private = 2,
		Confidential = 3
	}
}
