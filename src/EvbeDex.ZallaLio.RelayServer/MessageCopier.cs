/*
 * Places a copy of an already-read message back in the spool for a new set of recipients.
 * AddCopyToSpool clones the message from its file and gives the copy a new message-id. It writes
 * the copy as a .eml file under the spool's next path, then writes a matching .hdr file naming the
 * sender and recipients.
 */
using System;
using System.IO;
using System.Text;

using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
  public class MessageCopier
  {
    private Mailman mailman = Mailman.Get();
    private MimeReader message = null;
    private string from = "";
		
    #region Constructors
    public MessageCopier(MimeReader message, string from)
    {
      this.message = message;
      this.from = from;		
    }
    #endregion Constructors
		
    public void AddCopyToSpool(string[] recipients)
    {			
      StringBuilder recipientBuilder = new StringBuilder();
      MessageCloner newMessage = new MessageCloner(message.FilePath);			
      string uniqueFileName = mailman.GetUniqueSpoolFileName();
      SpoolManager spoolManager = new SpoolManager();
      string fromFile = Path.Combine(spoolManager.NextPath, uniqueFileName);
      string messageFile = string.Format("{0}.eml", fromFile);
      string headerFile = string.Format("{0}.hdr", fromFile);

      // recipients must hold at least one entry, because an empty array throws at index 0. The
      // rest are joined with commas, so {a, b} gives "a,b".
      recipientBuilder.Append(recipients[0]);

      for(int i = 1; i < recipients.Length; i++)
        recipientBuilder.AppendFormat(",{0}", recipients[i]);

      newMessage.header["message-id"] = string.Format("<{0}_{1}@{2}>", System.Environment.TickCount, uniqueFileName, mailman.settings.hostName);
      newMessage.Write(messageFile);

      // The .hdr file is written only after the .eml file exists. It holds three lines: Finished,
      // the sender, then the recipient list.
      using (StreamWriter sw = new StreamWriter(headerFile, false, Encoding.Default))
      {
        sw.WriteLine("Finished");
        sw.WriteLine(from);
        sw.WriteLine(recipientBuilder.ToString());
      }
    }
  }
}
