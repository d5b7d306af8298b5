/*
 * Fetches an attachment's bytes for the client. FromXml reads AttachmentName, and Execute decodes
 * it from Base64 into UTF-8 text of the form messageId*offset*partType. Execute then fetches that
 * message part from the server and keeps its bytes in AttachmentData. ToXml writes nothing for
 * this command.
 */
using System;
using System.Text;
using System.Xml;
using RenbeRix.HelperClasses;

using global::ZallaLio.Config.Messages;

namespace EvbeDex.ActiveSync
{
    public class GetAttachment : CommandBase
    {
        #region Fields

        /// <summary>
        /// Filled by Execute and null until then.
        /// </summary>
        public byte[] AttachmentData;

        /// <summary>
        /// Set by FromXml; Execute needs it to hold the Base64 reference.
        /// </summary>
        public string AttachmentName = null;

        #endregion



        #region Methods
        /// <summary>
        /// This command never waits, so a push has nothing to answer.
        /// </summary>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
        }

        public override void Execute()
        {
            // Example: decoded text "abc*1024*2" gives messageId "abc", offset 1024 and partType
            // 2. Invalid Base64 throws FormatException, fewer than three parts throws
            // IndexOutOfRangeException, and any extra parts are ignored.
            string[] items = Encoding.UTF8.GetString(Convert.FromBase64String(this.AttachmentName)).Split('*');
            string messageId = items[0];
            // uint.Parse rejects a negative or non-numeric offset with an exception.
            uint offset = uint.Parse(items[1]);
            int partType = int.Parse(items[2]);
            MessagePartData messagePart = RemoteWrapper.GetMessagePart(Handler.User, Handler.User.EmailAddress, messageId, offset, partType);
            this.AttachmentData = messagePart.GetBytes();
        }

        public override void ToXml(XmlTextWriter writer)
        {
        }

        /// <summary>
        /// Reads only the AttachmentName element up to the end tag named elementName.
        /// </summary>
        public static GetAttachment FromXml(XmlTextReader reader, string elementName)
        {
            GetAttachment result = new GetAttachment();
            string currentTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name.EqualsInvariant(elementName))
                        break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    currentTag = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (currentTag.ToLowerInvariant())
                    {
                        case "attachmentname":
                            result.AttachmentName = reader.Value;
                            break;
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
