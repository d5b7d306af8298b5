/*
 * Writes one copy of a parsed message into the spool for a single subscriber. Each copy gets its
 * own message file with a fresh Message-ID and a companion header file naming the bounce address
 * and recipient. When isList is set before the call, the header file also marks the copy as a
 * mailing-list message for listAddress.
 */
using System;
using System.IO;
using System.Text;

using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.ZallaLio.Utilities;
using ZallaLio.Config;
using ZallaLio.Config.MailingLists;
using ZallaLio.Config.Logging;

namespace EvbeDex.ZallaLio.RelayServer.MailingList
{
	public class MessageCopier
	{
		private MimeReader message = null;
		private Mailman mailman = Mailman.Get();
		private string from = "";

		public bool isList = false;
		public string listAddress = "";

		public MessageCopier(MimeReader message, string from)
		{
			this.message = message;
			this.from = from;
		}


		/// <summary>
		/// Builds a .eml/.hdr pair sharing one unique base name under the spool manager's next
		/// path. The recipients builder only ever holds this one subscriber's address.
		/// </summary>
		public void AddCopyToSpool( ListSubscriber recipient, global::ZallaLio.Config.MailingLists.MailingList mailingList, string domainName)
		{
			StringBuilder recipients = new StringBuilder();
			MessageCloner message = new MessageCloner(this.message.FilePath);
			string fileName = mailman.GetUniqueSpoolFileName();
			SpoolManager spoolManager = new SpoolManager();
			string fullFileName = Path.Combine(spoolManager.NextPath, fileName);
			string msg = string.Format("{0}.eml", fullFileName);
			string hdr = string.Format("{0}.hdr", fullFileName);

			recipients.Append(recipient.EmailAddress);

			// The new id mixes the tick count, the spool file name and the server host name, so
			// TickCount 123456 and file name abc give "<123456_abc@host>". Each copy then carries
			// a distinct id.
			message.header["message-id"] = string.Format("<{0}_{1}@{2}>", System.Environment.TickCount, fileName, mailman.settings.ServerSettings.hostName);
			message.Write(msg);
			  
			// The header file is written after the message file, starting with "Finished", then
			// the bounce address, then the recipient. The three list lines follow only when isList
			// is true.
			using (StreamWriter hdrFile = new StreamWriter(hdr, false, Encoding.Default))
			{
				hdrFile.WriteLine("Finished");
				hdrFile.WriteLine(BounceAddressGenerator.GetForSubscriber(recipient, mailingList, domainName));
				hdrFile.WriteLine(recipients.ToString());
				if( isList)
				{
					hdrFile.WriteLine(string.Format("list: {0}", listAddress));
					hdrFile.WriteLine(string.Format("messageType: {0}", (int)SpoolMessageType.MailingListMessage));
					hdrFile.WriteLine(string.Format("auth: {0}", listAddress));
				}
			}
		}
	}
}
