using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZallaLio.Config.Calendaring
{
	/// <summary>
	/// One day of the user's business hours: whether it is a working day and the hours it runs.
	/// </summary>
	[Serializable]
	public class BusinessHourDay
	{
		public DayOfWeek Day;
		public bool Enabled;
		[XmlIgnore]
		public TimeSpan Start = new TimeSpan(8, 0, 0);
		[XmlIgnore]
		public TimeSpan End = new TimeSpan(17, 0, 0);

		/// <summary>Start and End as xs:duration text in the user's settings file (XmlSerializer writes a TimeSpan empty).</summary>
		[XmlElement("Start")]
		public string StartText { get { return XmlConvert.ToString(Start); } set { Start = XmlConvert.ToTimeSpan(value); } }
		[XmlElement("End")]
		public string EndText { get { return XmlConvert.ToString(End); } set { End = XmlConvert.ToTimeSpan(value); } }
	}
}
