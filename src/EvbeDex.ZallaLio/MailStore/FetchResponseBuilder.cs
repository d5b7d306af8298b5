/*
 * Builds an IMAP untagged FETCH response of the form "* n FETCH (item value ...)". The constructor
 * writes the prefix, each Add appends a space-separated item and value, and ToString closes the
 * list.
 */
using System;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
    public class FetchResponseBuilder
    {
        private int currentLineLength = 0;
        private StringBuilder sb = new StringBuilder();
        private bool isFirstDataItem = true;

        public FetchResponseBuilder(int messageNumber)
        {
            sb.AppendFormat("* {0} FETCH (", messageNumber);
            currentLineLength = messageNumber.ToString().Length + 10;
        }

        public void Add(string dataItem, ref string dataValue)
        {
            bool mustWrapInLiteral = false;
            bool containsCrLf = (dataValue.IndexOf("\r\n") != -1);

            if (!isFirstDataItem)
                sb.Append(" ");
            else
                isFirstDataItem = false;

            // A value holding CRLF is sent as a literal, e.g. "a\r\nb" becomes "{4}\r\na\r\nb".
            if (containsCrLf)
                sb.AppendFormat("{0} {1}", dataItem, ImapHelper.WrapInLiteral(dataValue));
            else
                sb.AppendFormat("{0} {1}", dataItem, dataValue);

            if (mustWrapInLiteral)
                sb.Append("\r\n");
        }

        public override string ToString()
        {
            string response = sb.Append(")").ToString();
            // With no Add calls the text ends in "()", so an empty string is returned.
            if (response.EndsWith("()"))
                return "";
            else
                return response;
        }
    }
}
