using System;
using System.Xml;

using EvbeDex.Common.Events;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
	#region Class EmailReport

	/// <summary>
	/// A scheduled report that is sent by email.
	/// </summary>
	public class EmailReport
	{
		/// <summary>
		/// The ID of the email report.
		/// </summary>
		public string id = "";
		/// <summary>
		/// The descriptive name of the email report.
		/// </summary>
		public string name = "";
		/// <summary>
		/// The ID of the HTML report to be sent in the email.
		/// </summary>
		public string idReport = "";
		/// <summary>
		/// The default date range for this email report.
		/// </summary>
		public string defaultDateRange = "";
		/// <summary>
		/// The email to list for the email report.
		/// </summary>
		public string sendTo = "";
		/// <summary>
		/// The Cc email addresses for the report.
		/// </summary>
		public string sendCc = "";
		/// <summary>
		/// The email format for the generated email.
		/// </summary>
		public string emailFormat = "html";
		/// <summary>
		/// The frequency at which the report email will be sent.
		/// </summary>
		public EmailReportFrequency frequency = EmailReportFrequency.Monthly;
		/// <summary>
		/// The subject line for the email.
		/// </summary>
		public string subject = "";
		/// <summary>
		/// The message of the email.
		/// </summary>
		public string message = "";
		/// <summary>
		/// True to use charts in the emailed report, false to disable using charts.
		/// </summary>
		public bool useCharts = false;

		#region Methods

		/// <summary>
		/// Key used to index reports, so IDs differing only in case or surrounding spaces map to
		/// the same entry.
		/// </summary>
		public string GetHashKey()
		{
			return id.Trim().ToLowerInvariant();
		}

		/// <summary>
		/// Saves an email report to an xml stream.
		/// </summary>
		/// <param name="xmlWriter">The stream that the email report will be written to</param>
		public void SaveToXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("EmailReport");

			// The ID is written already trimmed and lower-cased, matching GetHashKey and what
			// LoadFromXml produces, so a saved report reloads under the same key.
			xmlWriter.WriteElementString("id", id.Trim().ToLowerInvariant());
			xmlWriter.WriteElementString("name", name);
			xmlWriter.WriteElementString("idReport", idReport);
			// Only the recipient lists are trimmed on save; name, subject and message are written
			// exactly as held.
			xmlWriter.WriteElementString("sendTo", sendTo.Trim());
			xmlWriter.WriteElementString("sendCc", sendCc.Trim());
			xmlWriter.WriteElementString("defaultDateRange", defaultDateRange);
			xmlWriter.WriteElementString("emailFormat", emailFormat);
			xmlWriter.WriteElementString("frequency", frequency.ToString());
			xmlWriter.WriteElementString("subject", subject);
			xmlWriter.WriteElementString("message", message);
			// bool.ToString writes "True" or "False", which Boolean.Parse in LoadFromXml reads
			// back.
			xmlWriter.WriteElementString("useCharts", useCharts.ToString());

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Loads an email report from an xml stream.
		/// </summary>
		/// <param name="xmlReader">The stream to load from.</param>
		/// <returns>The email report that was loaded.</returns>
		public static EmailReport LoadFromXml(XmlTextReader xmlReader)
		{
			EmailReport returnValue = new EmailReport();

			string curElementName = "";

			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement)
				{
					// The tag name is compared without regard to case. The loop ends here, and the
					// reader is left just past this report.
					if (xmlReader.Name.ToLowerInvariant() == "emailreport")
						break;
				}
				else if (xmlReader.NodeType == XmlNodeType.Element)
				{
					// Remembers the element name so the text node that follows can be routed. An
					// empty element produces no text node, so its field keeps its default.
					curElementName = xmlReader.Name;
				}
				else if (xmlReader.NodeType == XmlNodeType.Text)
				{
					switch (curElementName.ToLowerInvariant())
					{
						case "id":
							// Normalized the same way as on save, so an ID edited by hand with a
							// different case or extra spaces still matches GetHashKey.
							returnValue.id = xmlReader.Value.Trim().ToLowerInvariant();
							break;
						case "name":
							returnValue.name = xmlReader.Value;
							break;
						case "idreport":
							returnValue.idReport = xmlReader.Value.Trim().ToLowerInvariant();
							break;
						case "defaultdaterange":
							returnValue.defaultDateRange = xmlReader.Value;
							break;
						case "sendto":
							returnValue.sendTo = xmlReader.Value;
							break;
						case "sendcc":
							returnValue.sendCc = xmlReader.Value;
							break;
						case "emailformat":
							returnValue.emailFormat = xmlReader.Value;
							break;
						case "frequency":
							// Parsing ignores case. An unknown name throws ArgumentException and
							// the whole load fails; no default is used.
							returnValue.frequency = (EmailReportFrequency)Enum.Parse(typeof(EmailReportFrequency), xmlReader.Value, true);
							break;
						case "subject":
							returnValue.subject = xmlReader.Value;
							break;
						case "message":
							returnValue.message = xmlReader.Value;
							break;
						case "usecharts":
							// Accepts "true" or "false" in any case, with surrounding spaces
							// allowed; any other text throws FormatException.
							returnValue.useCharts = Boolean.Parse(xmlReader.Value);
							break;
					}
				}
			}
			return returnValue;
		}

		#endregion
	}
	#endregion
}
