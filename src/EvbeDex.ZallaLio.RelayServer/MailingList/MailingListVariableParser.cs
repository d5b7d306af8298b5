/*
 * Fills per-subscriber placeholders into mailing-list message text. Parse first swaps
 * #UnsubscribeLink# for an unsubscribe URL, then swaps each #Name# token for the matching
 * subscriber field value. The URL is built from the domain's base URL, the subscriber's address,
 * the domain name and the list address taken from the message's To header. ParseSubject does plain
 * token replacement, while body replacement also matches tokens split by line breaks.
 */
using EvbeDex.ZallaLio.Mime;
using System.Text.RegularExpressions;
using System.Text;
using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.MailPolicies;
using ZallaLio.Config.MailingLists;
using ZallaLio.Config;

namespace EvbeDex.ZallaLio.RelayServer.MailingList
{
    public class MailingListVariableParser
    {
        private readonly ListSubscriber subscriber;
        public MailingListVariableParser(ListSubscriber subscriber)
        {
            this.subscriber = subscriber;
        }
        
        public string Parse(string part, MimeReader messageReader, string domainName, bool isHtml)
        {
            var mailMan = Mailman.Get();

            part = ParseOutUnsubscribeLink(messageReader, part, mailMan, domainName, isHtml);
            part = ParseOutCustomFields(part);

            return part;
        }

        public string ParseSubject(string subject)
        {
            // Exact, case-sensitive match only; a token broken across a CRLF is not replaced here.
            foreach (var fieldValue in this.subscriber.FieldValues)            
                subject = subject.Replace(string.Format("#{0}#", fieldValue.Name), fieldValue.Value);            

            return subject;
        }

        public string ParseOutCustomFields(string part)
        {
            // With no field values, the text is returned unchanged.
            if (subscriber.FieldValues.Count == 0)
                return part;

            foreach (var fieldValue in this.subscriber.FieldValues)
            {
                var varName = string.Format("#{0}#", fieldValue.Name);

                var sb = new StringBuilder();
                foreach (var c in varName)
                {
                    // Each escaped character is followed by an optional CRLF, so "#Ab#" also
                    // matches "#A\r\nb#" in wrapped text.
                    sb.AppendFormat("{0}(?:\\r\\n)?", Regex.Escape(c.ToString()));
                }
                var subRegEx = new Regex(sb.ToString());
                part = subRegEx.Replace(part, fieldValue.Value);
            }
            return part;
        }

        private string ParseOutUnsubscribeLink(MimeReader messageReader, string part, Mailman mailMan, string domainName, bool isHtml)
        {
            Domain currentDomain;
            // For an unknown domain the #UnsubscribeLink# token stays in the text.
            if (!mailMan.GetDomain(domainName, out currentDomain))
                return part;

            var toLine = new RFC2822AddressLine(messageReader.Header["to"]);
            // Only the first To address is used as the list address.
            var listAddress = toLine.Addresses[0];
            string list = listAddress.localPart + "@" + listAddress.domain;

            // The server host name is used only when the domain has no base URL enabled.
            var baseUrl = currentDomain.settings.MailingListBaseUrlEnabled ? currentDomain.settings.MailingListBaseUrl : "http://" + ((GlobalMailSettingsData)mailMan.settings).ServerSettings.hostName;
            if (!baseUrl.EndsWith("/"))
                baseUrl += "/";

            // The HTML form uses the same URL as both the href and the visible link text.
            string unsubscribeFormat = !isHtml 
                ? "{0}public/list.aspx?action=unsubscribe&email={1}&domain={2}&list={3}"
                : "<a href=\"{0}public/list.aspx?action=unsubscribe&email={1}&domain={2}&list={3}\">{0}public/list.aspx?action=unsubscribe&email={1}&domain={2}&list={3}</a>";

            // The address and names are percent-encoded as query values before insertion.
            string replaced = part.Replace("#UnsubscribeLink#", string.Format(unsubscribeFormat, baseUrl, Uri.EscapeDataString(subscriber.EmailAddress), Uri.EscapeDataString(currentDomain.name), Uri.EscapeDataString(list)));

            part = replaced;
            return replaced;
        }
    }
}
