/*
 * Converts an event's recurrence between a calendar RecurringRule and an XML fragment whose root
 * is a recurrence element holding a rule element. Both constructors fill the same private fields,
 * either from an event's RRule or by parsing the XML. GetXml writes those fields as XML, and
 * SetRule builds a new RecurringRule from them and assigns it to an event. Every int field uses -1
 * for "not set", endDate uses DateTime.MinValue, and daysOfWeek uses an empty array. Each writer
 * checks these values before emitting anything. A month week is numbered 1 to 5, where 5 means the
 * last week.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ZallaLio;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses.Users;
using UserInformation = RenbeRix.HelperClasses.UserInformation;
namespace RenbeRix.Services.StsSync
{
	/// <summary>
	/// Holds one recurrence pattern in a neutral form. An instance can be filled from either side
	/// and then written to the other.
	/// </summary>
	public class StsRecurrenceData
	{
		/// <summary>
		/// Reads vCalEvent.RRule, which must be set. userData and vCal are used only for yearly
		/// rules without months, to get the month and day of the start date.
		/// </summary>
		public StsRecurrenceData(UserData userData, VCalendar vCal, CalendarEvent vCalEvent)
		{
			SetFields(userData, vCal, vCalEvent);
		}

		/// <summary>
		/// The XML may be a bare fragment without a single root, because SetFields wraps it in a
		/// rootNode element before reading.
		/// </summary>
		public StsRecurrenceData(string stsRecurrenceDataXml)
		{
			SetFields(stsRecurrenceDataXml);
		}

		/// <summary>
		/// Writes firstDayOfWeek, one repeat element and then exactly one end element, in that
		/// order. For example, a weekly rule every 2 weeks on Monday and Wednesday with 10
		/// instances gives
		/// &lt;recurrence&gt;&lt;rule&gt;&lt;firstDayOfWeek&gt;su&lt;/firstDayOfWeek&gt;&lt;repeat&gt;&lt;weekly
		/// mo="TRUE" we="TRUE" weekFrequency="2"
		/// /&gt;&lt;/repeat&gt;&lt;repeatInstances&gt;10&lt;/repeatInstances&gt;&lt;/rule&gt;&lt;/recurrence&gt;.
		/// </summary>
		public string GetXml()
		{
			using (StringWriter stringWriter = new StringWriter())
			{
				using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
				{
					xmlWriter.WriteStartElement("recurrence");
					xmlWriter.WriteStartElement("rule");
					//Hotmail only supports Sunday as the first day of the week
					xmlWriter.WriteElementString("firstDayOfWeek", "su");
					switch (frequencyType)
					{
						case RecurringRule.FrequencyTypes.Daily:
							GetXmlDaily(xmlWriter);
							break;
						case RecurringRule.FrequencyTypes.Weekly:
							GetXmlWeekly(xmlWriter);
							break;
						case RecurringRule.FrequencyTypes.Monthly:
							// A set monthDay means a fixed date such as the 15th; otherwise the
							// pattern is a weekday position such as the second Tuesday.
							if (monthDay != -1)
								GetXmlMonthly(xmlWriter);
							else
								GetXmlMonthlyByDay(xmlWriter);
							break;
						case RecurringRule.FrequencyTypes.Yearly:
							// Yearly rules use the date form unless monthDay is unset and
							// monthWeek is set. Rules built from an event with no months fill
							// monthDay, so they take the date form.
							if (monthDay != -1 || monthWeek == -1)
								GetXmlYearly(xmlWriter);
							else
								GetXmlYearlyByDay(xmlWriter);
							break;
					}
					// A count takes priority over an end date. windowEnd keeps only the date, in
					// sortable "s" format with a literal Z, so the time is always T00:00:00Z.
					if (repeatInstances > 0)
						xmlWriter.WriteElementString("repeatInstances", repeatInstances.ToString());
					else if (endDate != DateTime.MinValue)
						xmlWriter.WriteElementString("windowEnd", endDate.Date.ToString("s") + "Z");
					else
						xmlWriter.WriteElementString("repeatForever", "FALSE");

					// End rule
					xmlWriter.WriteEndElement();
					// End recurrence
					xmlWriter.WriteEndElement();

					return stringWriter.ToString();
				}
			}
		}

		private void GetXmlDaily(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("repeat");
			xmlWriter.WriteStartElement("daily");

			// An interval of -1 leaves the attribute out, so the other side applies its own
			// default.
			if (frequencyInterval != -1)
				xmlWriter.WriteAttributeString("dayFrequency", frequencyInterval.ToString());

			// True only for exactly Monday to Friday. Any other five-day set writes only the
			// interval.
			if (IsWeekDay)
				xmlWriter.WriteAttributeString("weekday", "TRUE");

			// End daily
			xmlWriter.WriteEndElement();
			// End repeat
			xmlWriter.WriteEndElement();
		}

		private void GetXmlWeekly(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("repeat");
			xmlWriter.WriteStartElement("weekly");
			// Writes one two-letter attribute per day, in the order the array holds them.
			foreach (DayOfWeek dayOfWeek in daysOfWeek)
				WriteDayOfWeekAttribute(xmlWriter, dayOfWeek);

			if (frequencyInterval != -1)
				xmlWriter.WriteAttributeString("weekFrequency", frequencyInterval.ToString());

			// End weekly
			xmlWriter.WriteEndElement();
			// End repeat
			xmlWriter.WriteEndElement();
		}

		private void GetXmlMonthly(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("repeat");
			xmlWriter.WriteStartElement("monthly");

			if (frequencyInterval != -1)
				xmlWriter.WriteAttributeString("monthFrequency", frequencyInterval.ToString());

			if (monthDay != -1)
				xmlWriter.WriteAttributeString("day", monthDay.ToString());

			// End monthly
			xmlWriter.WriteEndElement();
			// End repeat
			xmlWriter.WriteEndElement();
		}

		private void GetXmlMonthlyByDay(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("repeat");
			xmlWriter.WriteStartElement("monthlyByDay");

			foreach (var dayOfWeek in daysOfWeek)
				WriteDayOfWeekAttribute(xmlWriter, dayOfWeek);

			// Writes nothing when monthWeek is outside 1 to 5, for example -1.
			WriteWeekDayOfMonthAttribute(xmlWriter);

			if (frequencyInterval != -1)
				xmlWriter.WriteAttributeString("monthFrequency", frequencyInterval.ToString());

			// End monthlyByDay
			xmlWriter.WriteEndElement();
			// End repeat
			xmlWriter.WriteEndElement();
		}

		private void GetXmlYearly(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("repeat");
			xmlWriter.WriteStartElement("yearly");
			xmlWriter.WriteAttributeString("yearFrequency", frequencyInterval.ToString());

			if (month != -1)
				xmlWriter.WriteAttributeString("month", month.ToString());

			if (monthDay != -1)
				xmlWriter.WriteAttributeString("day", monthDay.ToString());

			// End yearly
			xmlWriter.WriteEndElement();
			// End repeat
			xmlWriter.WriteEndElement();
		}

		private void GetXmlYearlyByDay(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("repeat");
			xmlWriter.WriteStartElement("yearly");
			xmlWriter.WriteAttributeString("yearFrequency", frequencyInterval.ToString());

			foreach (var dayOfWeek in daysOfWeek)
				WriteDayOfWeekAttribute(xmlWriter, dayOfWeek);

			WriteWeekDayOfMonthAttribute(xmlWriter);

			if (month != -1)
				xmlWriter.WriteAttributeString("month", month.ToString());

			// End yearly
			xmlWriter.WriteEndElement();
			// End repeat
			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Maps 1 to 4 to first through fourth and 5 to last. SetWeekDayOfMonth performs the
		/// reverse mapping when reading.
		/// </summary>
		private void WriteWeekDayOfMonthAttribute(XmlWriter xmlWriter)
		{
			switch (monthWeek)
			{
				case 1:
					xmlWriter.WriteAttributeString("weekdayOfMonth", "first");
					break;
				case 2:
					xmlWriter.WriteAttributeString("weekdayOfMonth", "second");
					break;
				case 3:
					xmlWriter.WriteAttributeString("weekdayOfMonth", "third");
					break;
				case 4:
					xmlWriter.WriteAttributeString("weekdayOfMonth", "fourth");
					break;
				case 5:
					xmlWriter.WriteAttributeString("weekdayOfMonth", "last");
					break;
			}
		}

		/// <summary>
		/// The attribute names match the keys of dayOfWeekMapping, so XML written here reads back
		/// to the same days.
		/// </summary>
		private void WriteDayOfWeekAttribute(XmlWriter xmlWriter, DayOfWeek dayOfWeek)
		{
			switch (dayOfWeek)
			{
				case DayOfWeek.Sunday:
					xmlWriter.WriteAttributeString("su", "TRUE");
					break;
				case DayOfWeek.Monday:
					xmlWriter.WriteAttributeString("mo", "TRUE");
					break;
				case DayOfWeek.Tuesday:
					xmlWriter.WriteAttributeString("tu", "TRUE");
					break;
				case DayOfWeek.Wednesday:
					xmlWriter.WriteAttributeString("we", "TRUE");
					break;
				case DayOfWeek.Thursday:
					xmlWriter.WriteAttributeString("th", "TRUE");
					break;
				case DayOfWeek.Friday:
					xmlWriter.WriteAttributeString("fr", "TRUE");
					break;
				case DayOfWeek.Saturday:
					xmlWriter.WriteAttributeString("sa", "TRUE");
					break;
			}
		}

		/// <summary>
		/// Always replaces the event's RRule with a new rule; the existing rule is never edited.
		/// Count and Until are both copied when both are known, and WeekStart is fixed to Sunday to
		/// match the XML side.
		/// </summary>
		public void SetRule(CalendarEvent vCalEvent)
		{
			RecurringRule rule = new RecurringRule();
			rule.WeekStart = DayOfWeek.Sunday;
			rule.Frequency = frequencyType;
			if (repeatInstances != -1)
				rule.Count = repeatInstances;
			if (endDate != DateTime.MinValue)
				rule.Until = endDate;

			if (frequencyInterval != -1)
				rule.Interval = frequencyInterval;

			switch (frequencyType)
			{
				case RecurringRule.FrequencyTypes.Daily:
					// Sets the parts specific to each frequency after the shared count, end date
					// and interval.
					SetRuleDaily(rule);
					break;
				case RecurringRule.FrequencyTypes.Weekly:
					SetRuleWeekly(rule);
					break;
				case RecurringRule.FrequencyTypes.Monthly:
					SetRuleMonthly(rule);
					break;
				case RecurringRule.FrequencyTypes.Yearly:
					SetRuleYearly(rule);
					break;
				default:
					break;
			}

			vCalEvent.RRule = rule;
		}

		private void SetRuleDaily(RecurringRule rule)
		{
			// An empty daysOfWeek leaves the rule's days untouched. For daily rules the days are
			// usually the Monday to Friday set read from weekday="TRUE".
			if (daysOfWeek.Length != 0)
				rule.SetDays(daysOfWeek);
		}

		private void SetRuleWeekly(RecurringRule rule)
		{
			if (daysOfWeek.Length != 0)
				rule.SetDays(daysOfWeek);
		}

		private void SetRuleMonthly(RecurringRule rule)
		{
			// A fixed day wins. Otherwise only the first day in daysOfWeek is used, together with
			// the XML-side week number 1 to 5, passed unchanged to XthDay.
			if (monthDay != -1)
				rule.SetMonthDays(new int[] { monthDay });
			else if (monthWeek != -1 && daysOfWeek.Length != 0)
				rule.SetXthDays(new XthDay[] { new XthDay(daysOfWeek[0], monthWeek) });
		}

		private void SetRuleYearly(RecurringRule rule)
		{
			// The month and the day or weekday position are set separately, so a rule can carry a
			// month without a day.
			if (month != -1)
				rule.SetMonths(new int[] { month });
			if (monthDay != -1)
				rule.SetMonthDays(new int[] { monthDay });
			else if (monthWeek != -1 && daysOfWeek.Length != 0)
				rule.SetXthDays(new XthDay[] { new XthDay(daysOfWeek[0], monthWeek) });
		}

		private void SetFields(UserData userData, VCalendar vCal, CalendarEvent vCalEvent)
		{
			// The count is copied only when positive and the end date only when Until has ticks,
			// so unset rule values keep the -1 and MinValue markers.
			RecurringRule recRule = vCalEvent.RRule;
			frequencyType = recRule.Frequency;
			if (recRule.Count > 0)
				repeatInstances = recRule.Count;
			if (recRule.Until.Ticks > 0)
				endDate = recRule.Until.Date;
			// Defaults the pattern day to the start date's weekday. Weekly rules without Days and
			// by-day rules still get a day this way.
			daysOfWeek = new DayOfWeek[] { vCalEvent.DateStart.Date.DayOfWeek };
			switch (recRule.Frequency)
			{
				case RecurringRule.FrequencyTypes.Daily:
					SetFieldsDaily(recRule);
					break;
				case RecurringRule.FrequencyTypes.Weekly:
					SetFieldsWeekly(recRule);
					break;
				case RecurringRule.FrequencyTypes.Monthly:
					SetFieldsMonthly(recRule);
					break;
				case RecurringRule.FrequencyTypes.Yearly:
					SetFieldsYearly(userData, vCal, vCalEvent, recRule);
					break;
				default:
					break;
			}
		}

		private void SetFieldsDaily(RecurringRule recRule)
		{
			// Detects a weekday-only daily rule by describing the rule before and after forcing
			// Monday to Friday. An unchanged description means the rule already ran on weekdays.
			// For example, "every 2 days" changes, so interval 2 is kept and daysOfWeek stays the
			// start weekday.
			string description = recRule.Describe(DateTime.Today);
			DayOfWeek[] days = recRule.Days;
			recRule.SetDays(DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday);
			if (description != recRule.Describe(DateTime.Today))
				frequencyInterval = recRule.Interval;
			else
				daysOfWeek = new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
			// recRule is the event's own rule object, so its days are restored. Without this the
			// event would keep the forced Monday to Friday days.
			recRule.Days = days;
		}

		private void SetFieldsWeekly(RecurringRule recRule)
		{
			frequencyInterval = recRule.Interval;
			// When Days is null, daysOfWeek keeps the start weekday set above.
			if (recRule.Days != null)
				daysOfWeek = recRule.Days.ToArray();
		}

		private void SetFieldsMonthly(RecurringRule recRule)
		{
			frequencyInterval = recRule.Interval;
			// Only the first month day or weekday position is kept; further entries cannot be
			// expressed in the XML.
			if (recRule.MonthDays != null && recRule.MonthDays.Length != 0)
				monthDay = recRule.MonthDays[0];
			else if (recRule.XthDays != null && recRule.XthDays.Length != 0)
			{
				// An occurrence of -1 counts from the end of the month, and it is stored as 5 to
				// match "last" on the XML side.
				monthWeek = recRule.XthDays[0].Occurence;
				if (monthWeek == -1)
					monthWeek = 5;
				daysOfWeek = new DayOfWeek[] { recRule.XthDays[0].Day };
			}
		}

		private void SetFieldsYearly(UserData userData, VCalendar vCal, CalendarEvent vCalEvent, RecurringRule recRule)
		{
			frequencyInterval = recRule.Interval;
			if (recRule.Months != null && recRule.Months.Length != 0)
			{
				month = recRule.Months[0];
				if (recRule.MonthDays != null && recRule.MonthDays.Length != 0)
					monthDay = recRule.MonthDays[0];
				else if (recRule.XthDays != null && recRule.XthDays.Length != 0)
				{
					monthWeek = recRule.XthDays[0].Occurence;
					// As for monthly rules, the last week (-1) is 5 on the XML side.
					if (monthWeek == -1)
						monthWeek = 5;
					daysOfWeek = new DayOfWeek[] { recRule.XthDays[0].Day };
				}
			}
			else
			{
				// With no months in the rule, the month and day come from the start date shifted
				// by the user's time zone bias for that date, not from the raw start.
				TimeSpan timeSpan = UserInformation.GetUserTimeZoneBias(userData, vCalEvent.DateStart.Date);
				DateTime vEventAdjusted = vCal.Adjust(vCalEvent.DateStart, timeSpan);
				month = vEventAdjusted.Month;
				monthDay = vEventAdjusted.Day;
			}
		}

		private void SetFields(string stsRecurrenceDataXml)
		{
			// The wrapper root lets a fragment with several top-level nodes parse without an
			// error.
			using (StringReader stringReader = new StringReader(string.Format("<rootNode>{0}</rootNode>", stsRecurrenceDataXml)))
			{
				using (XmlTextReader reader = new XmlTextReader(stringReader))
				{
					// DTDs are refused and no resolver is set, so the parser loads no external
					// entities.
					reader.DtdProcessing = DtdProcessing.Prohibit;
					reader.XmlResolver = null;
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							// Element names are compared in lower case, so matching ignores case.
							// Only start elements are handled; the handlers read attributes or
							// move on to the text node themselves.
							switch (reader.Name.ToLowerInvariant())
							{
								case "firstdayofweek":
									SetFirstDayOfWeek(reader.Value);
									break;
								case "daily":
									SetDailyValues(reader);
									break;
								case "weekly":
									SetWeeklyValues(reader);
									break;
								case "monthly":
									SetMonthlyValues(reader);
									break;
								case "monthlybyday":
									SetMonthlyByDayValues(reader);
									break;
								case "yearly":
									SetYearlyValues(reader);
									break;
								case "repeatinstances":
									SetRepeatInstances(reader);
									break;
								case "repeatforever":
									SetRepeatForever(reader.Value);
									break;
								case "windowend":
									// Moves to the text node inside windowEnd, since the start
									// element itself has no value.
									reader.Read();
									SetEndDate(reader.Value);
									break;
							}
						}
					}
				}
			}
		}

		private void SetEndDate(string endDateStr)
		{
			DateTime endDateDateTime;
			// An unparsable value leaves endDate as it was, which is MinValue on a fresh instance.
			if (DateTime.TryParse(endDateStr, out endDateDateTime))
				endDate = endDateDateTime.Date;
		}

		private void SetRepeatInstances(XmlTextReader reader)
		{
			// Moves to the element's text. Empty or non-numeric text resets the count to -1,
			// because TryParse stores 0 when it fails.
			reader.Read();
			if (!int.TryParse(reader.Value, out repeatInstances))
				repeatInstances = -1;
		}

		private void SetDailyValues(XmlTextReader xmlReader)
		{
			frequencyType = RecurringRule.FrequencyTypes.Daily;
			string attrText = xmlReader.GetAttribute("dayFrequency");
			// Missing or non-numeric attributes give -1 rather than the 0 that TryParse leaves
			// behind. The same pattern is used in every reader below.
			if (!attrText.HasValue() || !int.TryParse(attrText, out frequencyInterval))
				frequencyInterval = -1;
			attrText = xmlReader.GetAttribute("weekday");
			// weekday set to true becomes the Monday to Friday set, which IsWeekDay recognises
			// again when writing.
			if (attrText.HasValue() && attrText.EqualsInvariant("true"))
				daysOfWeek = new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
		}
		private void SetWeeklyValues(XmlTextReader xmlReader)
		{
			frequencyType = RecurringRule.FrequencyTypes.Weekly;
			List<DayOfWeek> daysOfWeekList = new List<DayOfWeek>();
			// Days are collected in mapping order, Sunday to Saturday, whatever order the
			// attributes appear in.
			foreach (var dayOfWeek in dayOfWeekMapping)
			{
				string attrText = xmlReader.GetAttribute(dayOfWeek.Key);
				if (attrText.HasValue() && attrText.EqualsInvariant("true"))
					daysOfWeekList.Add(dayOfWeek.Value);
			}
			// With no day attributes the array is empty, and SetRuleWeekly then sets no days.
			daysOfWeek = daysOfWeekList.ToArray();
			string attrFrequencyText = xmlReader.GetAttribute("weekFrequency");
			if (!attrFrequencyText.HasValue() || !int.TryParse(attrFrequencyText, out frequencyInterval))
				frequencyInterval = -1;
		}

		private void SetMonthlyValues(XmlTextReader xmlReader)
		{
			frequencyType = RecurringRule.FrequencyTypes.Monthly;
			string attrText = xmlReader.GetAttribute("monthFrequency");
			if (!attrText.HasValue() || !int.TryParse(attrText, out frequencyInterval))
				frequencyInterval = -1;
			attrText = xmlReader.GetAttribute("day");
			if (!attrText.HasValue() || !int.TryParse(attrText, out monthDay))
				monthDay = -1;
		}

		private void SetMonthlyByDayValues(XmlTextReader xmlReader)
		{
			frequencyType = RecurringRule.FrequencyTypes.Monthly;
			List<DayOfWeek> daysOfWeekList = new List<DayOfWeek>();
			foreach (var dayOfWeek in dayOfWeekMapping)
			{
				string attrText = xmlReader.GetAttribute(dayOfWeek.Key);
				if (attrText.HasValue() && attrText.EqualsInvariant("true"))
					daysOfWeekList.Add(dayOfWeek.Value);
			}
			daysOfWeek = daysOfWeekList.ToArray();
			string attrFrequencyText = xmlReader.GetAttribute("monthFrequency");
			if (!attrFrequencyText.HasValue() || !int.TryParse(attrFrequencyText, out frequencyInterval))
				frequencyInterval = -1;
			string weekOfMonthReadText = xmlReader.GetAttribute("weekdayOfMonth");
			// Text not recognised by SetWeekDayOfMonth leaves monthWeek at its previous value.
			if (weekOfMonthReadText.HasValue())
				SetWeekDayOfMonth(weekOfMonthReadText);
		}

		private void SetYearlyValues(XmlTextReader xmlReader)
		{
			// Handles every yearly element, reading the month and day attributes.
			frequencyType = RecurringRule.FrequencyTypes.Yearly;
			string attrText = xmlReader.GetAttribute("yearFrequency");
			if (!attrText.HasValue() || !int.TryParse(attrText, out frequencyInterval))
				frequencyInterval = -1;
			attrText = xmlReader.GetAttribute("month");
			if (!attrText.HasValue() || !int.TryParse(attrText, out month))
				month = -1;
			attrText = xmlReader.GetAttribute("day");
			if (!attrText.HasValue() || !int.TryParse(attrText, out monthDay))
				monthDay = -1;
		}

		private void SetYearlyByDayValues(XmlTextReader xmlReader)
		{
			// Reads the interval, the weekday attributes, the weekday position and the month of a
			// by-day yearly pattern. It does not set frequencyType.
			string attrText = xmlReader.GetAttribute("yearFrequency");
			if (!attrText.HasValue() || !int.TryParse(attrText, out frequencyInterval))
				frequencyInterval = -1;
			List<DayOfWeek> daysOfWeekList = new List<DayOfWeek>();
			foreach (var dayOfWeek in dayOfWeekMapping)
			{
				attrText = xmlReader.GetAttribute(dayOfWeek.Key);
				if (attrText.HasValue() && attrText.EqualsInvariant("true"))
					daysOfWeekList.Add(dayOfWeek.Value);
			}
			daysOfWeek = daysOfWeekList.ToArray();
			attrText = xmlReader.GetAttribute("weekdayOfMonth");
			if (attrText.HasValue())
				SetWeekDayOfMonth(attrText);
			attrText = xmlReader.GetAttribute("month");
			if (!attrText.HasValue() || !int.TryParse(attrText, out month))
				month = -1;
		}

		private void SetWeekDayOfMonth(string weekDayOfMonthStr)
		{
			// Compared in lower case. Unknown words change nothing, so monthWeek keeps its
			// previous value.
			switch (weekDayOfMonthStr.ToLowerInvariant())
			{
				case "first":
					monthWeek = 1;
					break;
				case "second":
					monthWeek = 2;
					break;
				case "third":
					monthWeek = 3;
					break;
				case "fourth":
					monthWeek = 4;
					break;
				case "last":
					monthWeek = 5;
					break;
			}
		}

		private void SetFirstDayOfWeek(string weekStr)
		{
			// HotMail only supports Sunday as the first day of the week, no need to set
		}

		private void SetRepeatForever(string attrText)
		{
			// No need to set anything since this will be a two-state value, either infinite or no end date
		}

		private RecurringRule.FrequencyTypes frequencyType;
		/// <summary>
		/// Each of these fields holds its marker value until a reader or SetFields assigns it.
		/// </summary>
		private int frequencyInterval = -1;
		private DayOfWeek[] daysOfWeek = new DayOfWeek[0];
		private int month = -1;
		private int monthWeek = -1;
		private int monthDay = -1;
		private int repeatInstances = -1;
		private DateTime endDate = DateTime.MinValue;

		/// <summary>
		/// The order of entries fixes the order of days when reading, and each key is the attribute
		/// name written by WriteDayOfWeekAttribute.
		/// </summary>
		private KeyValuePair<string, DayOfWeek>[] dayOfWeekMapping = new KeyValuePair<string, DayOfWeek>[]
			{ 
				new KeyValuePair<string,DayOfWeek>("su", DayOfWeek.Sunday),
				new KeyValuePair<string,DayOfWeek>("mo", DayOfWeek.Monday),
				new KeyValuePair<string,DayOfWeek>("tu", DayOfWeek.Tuesday),
				new KeyValuePair<string,DayOfWeek>("we", DayOfWeek.Wednesday),
				new KeyValuePair<string,DayOfWeek>("th", DayOfWeek.Thursday),
				new KeyValuePair<string,DayOfWeek>("fr", DayOfWeek.Friday),
				new KeyValuePair<string,DayOfWeek>("sa", DayOfWeek.Saturday)
			};


		private bool IsWeekDay
		{
			get
			{
				// Requires exactly five entries and then checks that each weekday is present.
				// Monday, Tuesday, Wednesday, Thursday and Saturday leaves weekdays[4] false, so
				// the result is false, and a repeated day has the same effect.
				if (daysOfWeek.Length != 5)
					return false;

				bool[] weekdays = new bool[5];
				foreach (DayOfWeek dayOfWeek in daysOfWeek)
				{
					switch (dayOfWeek)
					{
						case DayOfWeek.Monday:
							weekdays[0] = true;
							break;
						case DayOfWeek.Tuesday:
							weekdays[1] = true;
							break;
						case DayOfWeek.Wednesday:
							weekdays[2] = true;
							break;
						case DayOfWeek.Thursday:
							weekdays[3] = true;
							break;
						case DayOfWeek.Friday:
							weekdays[4] = true;
							break;
					}
				}

				return !weekdays.Contains(false);
			}
		}

		private bool RepeatForever
		{
			// True only when neither a count nor an end date was read or copied.
			get { return repeatInstances == -1 && endDate == DateTime.MinValue; }
		}
	}
}
