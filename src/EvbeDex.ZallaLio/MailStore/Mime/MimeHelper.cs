/*
 * Fills a MessagePartData tree from a parsed MIME part tree. It copies header details, decides
 * whether each part counts as an attachment, and extracts text for parts shown inline.
 * CopyMessagePartStructure calls itself for each child, so one call on the root part fills the
 * whole tree depth-first.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore.Mime
{
    public class MimeHelper
    {
        /// <summary>
        /// Copies the specified subsection of the MIME message to the MessagePartData object
        /// </summary>
        /// <param name="message">The message to copy part information out of</param>
        /// <param name="messagePart">The MessagePart object in the mime reader</param>
        /// <param name="messagePartData">The MessagePartData object to copy the part info to</param>
        public static void CopyMessagePartStructure(EvbeDex.ZallaLio.Mime.MimeReader message, EvbeDex.ZallaLio.Mime.MimePart messagePart, global::ZallaLio.Config.Messages.MessagePartData messagePartData)
        {
            // Each header lookup may return null when the part lacks that header. The fields that
            // header would feed then keep their earlier values.
            EvbeDex.ZallaLio.Mime.MimeHeaderField contentType = messagePart.Header["content-type"];
            EvbeDex.ZallaLio.Mime.MimeHeaderField encoding = messagePart.Header["content-transfer-encoding"];
            EvbeDex.ZallaLio.Mime.MimeHeaderField disposition = messagePart.Header["content-disposition"];
            EvbeDex.ZallaLio.Mime.MimeHeaderField contentId = messagePart.Header["content-id"];
            
            messagePartData.partID = messagePart.PartID;
            messagePartData.type = messagePart.Header.ContentType;
            messagePartData.subType = messagePart.Header.ContentSubtype;
            
            if (contentType != null)
            {
                messagePartData.boundary = contentType["boundary"];
                messagePartData.name = contentType["name"];
                messagePartData.charSet = contentType["charset"];
            }
            if (encoding != null)
            {
                messagePartData.encoding = encoding.PrimaryValue;
            }
            if (disposition != null)
            {
                messagePartData.disposition = disposition.PrimaryValue;
                messagePartData.fileName = disposition["filename"];
            }
            if (contentId != null)
            {
                messagePartData.contentId = contentId.Value;
            }
            if (messagePartData.type.ToUpperInvariant() == "MESSAGE")
            {
                messagePartData.disposition = "attachment";
                return;
            }
            // Inline disposition is honoured only for text, so an inline image part becomes an
            // attachment here.
            if (messagePartData.disposition.EqualsInvariant("INLINE") && !messagePartData.type.EqualsInvariant("TEXT"))
            {
                messagePartData.disposition = "attachment";
            }

            // A part not already marked as an attachment becomes one when its media type is image,
            // audio, video or application.
            if (!messagePartData.disposition.EqualsInvariant("ATTACHMENT"))
            {
                switch (messagePartData.type.ToUpperInvariant())
                {
                    case "IMAGE":
                        messagePartData.disposition = "ATTACHMENT";
                        break;
                    case "AUDIO":
                        messagePartData.disposition = "ATTACHMENT";
                        break;
                    case "VIDEO":
                        messagePartData.disposition = "ATTACHMENT";
                        break;
                    case "APPLICATION":
                        messagePartData.disposition = "ATTACHMENT";
                        break;
                }
            }

            // Falls back to the content-type name parameter when the disposition gave no filename.
            if (messagePartData.fileName.Trim().Length == 0)
            {
                messagePartData.fileName = messagePartData.name;
            }
            
            // Calendar text is extracted even when the part counts as an attachment.
            if (messagePartData.type.EqualsInvariant("text") && messagePartData.subType.EqualsInvariant("calendar"))
            {
                messagePartData.text = message.ExtractPart(messagePart);    
            }
            // Only non-attachment leaf parts get their body text; multipart containers keep none.
            if (!messagePartData.disposition.EqualsInvariant("ATTACHMENT") && !messagePartData.type.EqualsInvariant("MULTIPART") && !messagePartData.type.EqualsInvariant("MESSAGE"))
            {
                messagePartData.text = message.ExtractPart(messagePart);
            }
            messagePartData.size = messagePart.Size;

            // Appends a new entry to MessageParts for each child, takes it back by the last index
            // and fills it recursively, so the output keeps the child order of the input.
            foreach (EvbeDex.ZallaLio.Mime.MimePart childPart in messagePart.Parts)
            {
                messagePartData.MessageParts.Add(new global::ZallaLio.Config.Messages.MessagePartData());
                CopyMessagePartStructure(message, childPart, (global::ZallaLio.Config.Messages.MessagePartData)messagePartData.MessageParts[messagePartData.MessageParts.Count - 1]);
            }
        }
    }
}
