/*
 * Static helpers that walk a parsed MIME tree and prepare outgoing mail for sending.
 * GetPlainTextPart and GetHTMLPart search for the primary body parts, and GetAttachmentParts
 * collects every other part that is not a multipart container. CopyHeaders copies a reader's
 * headers into a MimeMessageCreator. The two GetRecipientsAndRemoveBCC methods rewrite raw message
 * text from a file or a string. All three gather To, Cc and Bcc into one semicolon-joined string,
 * and ParseAddresses turns that string into the recipient list. When no usable From is present,
 * GetFromAddress builds one from the user's settings.
 */
using System;
using System.Text;
using EvbeDex.ZallaLio.Mime;
using System.Collections.Generic;
using System.IO;
using EvbeDex.Common.MIME;
using EvbeDex.Common.Text;
using MimePart = EvbeDex.ZallaLio.Mime.MimePart;
using Encoder = EvbeDex.Common.Text.Encoder;

namespace EvbeDex.ActiveSync
{
	public class EmailOperations
	{
    /// <summary>
    /// Searches depth-first and tests the part before its children, so the first flagged part in
    /// document order wins. Returns null when nothing in the subtree is flagged.
    /// </summary>
    public static MimePart GetPlainTextPart(MimePart part)
    {
      if (part.IsPrimaryPlainTextPart)
      {
        return part;
      }

      foreach (MimePart p in part.Parts)
      {
        MimePart tPart = GetPlainTextPart(p);
        if (tPart != null) return tPart;
      }

      return null;
    }

    /// <summary>
    /// Works the same way as GetPlainTextPart, but looks for the part flagged as the primary HTML
    /// body.
    /// </summary>
    public static MimePart GetHTMLPart(MimePart part)
    {
      if (part.IsPrimaryHtmlPart)
      {
        return part;
      }

      foreach (MimePart p in part.Parts)
      {
        MimePart tPart = GetHTMLPart(p);
        if (tPart != null) return tPart;
      }
      return null;
    }

    public static List<MimePart> GetAttachmentParts(MimePart part)
    {
      List<MimePart> parts = new List<MimePart>();

      GetAttachmentParts(part, ref parts);

      return parts;
    }

    /// <summary>
    /// Children are visited before the part itself, so nested parts are added ahead of their
    /// parent. The root is tested too, so a single-part message with no body flag comes back as one
    /// attachment.
    /// </summary>
    private static void GetAttachmentParts(MimePart part, ref List<MimePart> parts)
    {
      foreach (MimePart p in part.Parts)
      {
        GetAttachmentParts(p, ref parts);
      }

      if (part.IsPrimaryHtmlPart || part.IsPrimaryPlainTextPart ||
          part.Header.ContentType.EqualsInvariant("multipart"))
        return;

      parts.Add(part);
    }

    public static string[] CopyHeaders(MimeReader mr, MimeMessageCreator mmc, VersionHandlerBase handler)
    {
      // Collects To, Cc and Bcc values, each followed by ';', for example "first;second;".
      // ParseAddresses trims the trailing separator.
      string toAndCc = string.Empty;
      bool hasFrom = false;
      foreach (RFC2822HeaderField hf in mr.Header.Fields)
      {
        // Names are lowercased before matching, so "CC" and "Cc" are handled alike.
        switch (hf.Name.ToLowerInvariant())
        {
          case "content-type":
          case "content-transfer-encoding": // MUST be set by the MimeMessageCreator
            continue;
          case "from":
            // An empty From is not copied and does not set hasFrom, so the fallback after the loop
            // supplies one.
            if (!hf.UnfoldedValue.HasValue()) continue;
            mmc.SetHeader("From", hf.UnfoldedValue);
            hasFrom = true;
            continue;
          case "to":
          case "cc": // Collect all recipients in one string and send it as the 'To' address
            toAndCc += hf.UnfoldedValue + ";";
            // Uses break rather than continue, so To and Cc reach the SetHeader call below and are
            // copied as well as collected.
            break;
          case "bcc":
            toAndCc += hf.UnfoldedValue + ";";
            continue; // 'continue' So we don't write the Bcc header...
        }
        mmc.SetHeader(hf.Name, hf.UnfoldedValue);
      }

      // Runs only when no non-empty From header was copied.
      if (!hasFrom)
        mmc.SetHeader("From", GetFromAddress(handler));

      return ParseAddresses(toAndCc);
    }

    public static string GetFromAddress(VersionHandlerBase handler)
    {
      // The display name is trimmed, so a blank name gives the bare address. Otherwise the name is
      // encoded with the user's text encoding and quoted before the address in angle brackets.
      string displayAs = handler.UserSettings.UserContactInfo.DisplayAs.Trim();
      if (displayAs.Length > 0)
      {
        EncodedResult res = Encoder.EncodeHeaderString(displayAs, handler.UserSettings.textEncoding, "");
        return string.Format("\"{0}\" <{1}>",
                              res.text,
                              handler.User.EmailAddress);
      }
      else
        return handler.User.EmailAddress;
    }

    /// <summary>
    /// This should be used as opposed to parsing an istream, also removes the bcc and adds a from
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="MimeText"></param>
    /// <param name="recipients"></param>
    public static void GetRecipientsAndRemoveBCCFromFile(string filename, VersionHandlerBase handler, out string MimeText, out string[] recipients)
    {
      // Reads lines until HasValue is false for one, such as the blank line that ends the headers.
      // Each line is re-terminated with CRLF before MimeHeader parses the block.
      StringBuilder headerBuilder = new StringBuilder();
      using (StreamReader reader = new StreamReader(filename, Encoding.UTF8))
      {
        string line = reader.ReadLine();
        while (line.HasValue())
        {
          headerBuilder.Append(line + "\r\n");
          line = reader.ReadLine();
        }

        // Everything after the header block is kept unchanged as the body.
        string emailBody = reader.ReadToEnd();

        string headerText = headerBuilder.ToString();
        MimeHeader mh = new MimeHeader(ref headerText, "", "");
        string tempTo = "";

        // exchange adds a bcc so if we remove it we need to add the from
        if (mh["from"] == null || mh["from"].UnfoldedValue.IsNullOrEmpty())
        {
          // An existing but empty From is removed first, so the message does not end up with two
          // From fields.
          if (mh["from"] != null)
            mh.Fields.Remove(mh["from"]);

          mh.Fields.Add(new MimeHeaderField("From", GetFromAddress(handler)));
        }

        if (mh["to"] != null)
          tempTo += mh["to"].UnfoldedValue + ";";

        if (mh["cc"] != null)
          tempTo += mh["cc"].UnfoldedValue + ";";

        if (mh["bcc"] != null)
        {
          // The Bcc value is collected before the header is removed, so those recipients still
          // receive the mail even though the text no longer names them.
          tempTo += mh["bcc"].UnfoldedValue + ";";
          mh.Fields.Remove(mh["bcc"]);
        }

        recipients = ParseAddresses(tempTo);

        // The rebuilt headers and the untouched body are joined with CRLF CRLF.
        MimeText = mh.ToString() + "\r\n\r\n" + emailBody;
      }
    }

    /// <summary>
    /// Follows the same steps as the file variant but reads from an in-memory string. A change to
    /// one should be made to both.
    /// </summary>
    public static void GetRecipientsAndRemoveBCCFromString(string emailSource, VersionHandlerBase handler, out string MimeText, out string[] recipients)
    {
      StringBuilder headerBuilder = new StringBuilder();
      using (StringReader reader = new StringReader(emailSource))
      {
        string line = reader.ReadLine();
        while (line.HasValue())
        {
          headerBuilder.Append(line + "\r\n");
          line = reader.ReadLine();
        }

        string emailBody = reader.ReadToEnd();

        string headerText = headerBuilder.ToString();
        MimeHeader mh = new MimeHeader(ref headerText, "", "");
        string tempTo = "";

        // exchange adds a bcc so if we remove it we need to add the from
        if (mh["from"] == null || mh["from"].UnfoldedValue.IsNullOrEmpty())
        {
          if (mh["from"] != null)
            mh.Fields.Remove(mh["from"]);

          mh.Fields.Add(new MimeHeaderField("From", GetFromAddress(handler)));
        }

        if (mh["to"] != null)
          tempTo += mh["to"].UnfoldedValue + ";";

        if (mh["cc"] != null)
          tempTo += mh["cc"].UnfoldedValue + ";";

        if (mh["bcc"] != null)
        {
          tempTo += mh["bcc"].UnfoldedValue + ";";
          mh.Fields.Remove(mh["bcc"]);
        }

        recipients = ParseAddresses(tempTo);

        MimeText = mh.ToString() + "\r\n\r\n" + emailBody;
      }
    }

    public static string[] ParseAddresses(string emails)
    {
      // Trims surrounding spaces and semicolons before parsing. Only each parsed Address is kept,
      // so display names do not appear in the result.
      EmailAddress[] addys = EmailParser.GetEmailAddressesFromString(emails.Trim(' ', ';'));
      List<string> addresses = new List<string>();
      foreach (EmailAddress e in addys)
      {
        addresses.Add(e.Address);
      }

      return addresses.ToArray();
    }

	}
}
