/*
 * Sends a message that a device submits as-is. Execute takes the recipient list and the message
 * text from one of two sources: a file named in the request, or the inline MIME string when the
 * request came in WBXML. It can put a Received header in front of the text, then passes everything
 * to RemoteWrapper.SendMessage. FromXml must fill the fields first, because Execute reads Filename
 * or MIME, SaveInSentItems and the per-user mail settings.
 */
using ZallaLio.Config;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.Remoting;
using System;
using System.Xml;
using RenbeRix.HelperClasses.Users;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
	#region Class SendMail
	[CLSCompliant(false)]
	public class SendMail : CommandBase
	{
		#region Member Variables

		/// <summary>
		/// Path of the message read when the request is not WBXML; MIME holds the message text when
		/// it is.
		/// </summary>
		public string	Filename = "";
		public string	ClientID = "";
		public string	AccountID = "";
		public bool SaveInSentItems;
		public string MIME = "";

		public int Status = 0;
		#endregion

		#region constructor(s)
		#endregion
		#region Events
		#endregion

		#region Methods
		public override void Execute()
		{
		    string[] recipients;
		    string from;

			// Get the Address being sent to (Rec) and the Address from (From) from the mail
            if (!Handler.isWBXML)
			    EmailOperations.GetRecipientsAndRemoveBCCFromFile(Filename, Handler, out from, out recipients);
            else
                EmailOperations.GetRecipientsAndRemoveBCCFromString(MIME, Handler, out from, out recipients);

			// See if any headers are specified to append
			string appendedHeaders = string.Format("Received: by {0} via HTTP;\r\n\t{1}", GlobalSettings.ServerSettings.hostName, Utility.GetRFC822Date());
			// Only options other than None and NonAuthenticatedMessages put the Received line in
			// front of the text. For example, the text becomes "Received: by <hostName> via
			// HTTP;\r\n\t<date>\r\n" followed by the value read into from.
			switch (GlobalSettings.SMTPSettings.recievedAppendOption)
			{
				case global::ZallaLio.Config.SMTP.AppendReceivedOption.None:
				case global::ZallaLio.Config.SMTP.AppendReceivedOption.NonAuthenticatedMessages: // a device's mail is authenticated
					from = string.Format("{0}", from);
					break;
				default:
					from = string.Format("{0}\r\n{1}", appendedHeaders, from);
					break;
			}
            // The value read into from goes in the same argument slot that SmartForward fills with
            // the full MIME text. The user's own address goes in the slot before it.
            RemoteWrapper.SendMessage(Handler.User, Handler.User.EmailAddress, recipients, from, this.SaveInSentItems);
		}

		public override void ExecuteAsyncResponse(PingResponse pr)
		{
			throw new NotImplementedException();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Looked up through UserCache on every access, so Execute makes two lookups.
		/// </summary>
		private GlobalMailSettingsData GlobalSettings
		{
			get
			{
				return UserCache.GetGlobalMailSettings(Handler.User);
			}
		}
		#endregion

		public override void ToXml(XmlTextWriter writer)
		{

		}

		public static SendMail FromXml(XmlTextReader reader, string elementName)
		{
			SendMail retval = new SendMail();
			string elementValue = "";

			// Reads until the end tag named elementName. elementValue remembers the last start
			// tag, so each text node is assigned by that name.
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					if (reader.Name.EqualsInvariant(elementName))
						break;
				}
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                    switch (elementValue.ToLowerInvariant())
                    {
                        // An empty SaveInSentItems element alone means true. A text value, if
                        // present, then overrides this through Boolean.Parse, which throws
                        // FormatException on anything but true or false, e.g. "1".
                        case "saveinsentitems":
                            retval.SaveInSentItems = true;
                            break;
                    }
                }
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch(elementValue.ToLowerInvariant())
					{
						case "filename":
							retval.Filename = reader.Value;
							break;
						case "clientid":
							retval.ClientID = reader.Value;
							break;
						case "accountid":
							retval.AccountID = reader.Value;
							break;
                        case "saveinsentitems":
                            retval.SaveInSentItems = Boolean.Parse(reader.Value);
							break;
                        case "mime":
                            retval.MIME = reader.Value;
                            break;
					}
				}
			}

			return retval;
		}
	}
	#endregion
}
