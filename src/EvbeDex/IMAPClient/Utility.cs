using System.Collections.Generic;
using System.Text;

namespace EvbeDex.IMAPClient
{
    /// <summary>
    /// Parsing of IMAP response lines.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Splits a line at spaces outside quotes and parentheses. A parenthesized group stays
        /// one piece with its parentheses; a quoted string becomes its unquoted text.
        /// For example, * LIST (\HasNoChildren) "/" "INBOX" gives *, LIST, (\HasNoChildren), /, INBOX.
        /// </summary>
        public static List<string> IntelligentSplitWithParenth(string line)
        {
            List<string> pieces = new List<string>();
            StringBuilder piece = new StringBuilder();
            int depth = 0;
            bool quoted = false;
            bool hasPiece = false;

            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    // Inside parentheses the group is kept as sent, quotes and escapes included.
                    if (c == '\\' && i + 1 < line.Length)
                    {
                        if (depth > 0)
                            piece.Append(c);
                        piece.Append(line[++i]);
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                        if (depth > 0)
                            piece.Append(c);
                    }
                    else
                        piece.Append(c);
                    continue;
                }

                if (c == '"')
                {
                    quoted = true;
                    hasPiece = true;
                    if (depth > 0)
                        piece.Append(c);
                }
                else if (c == ' ' && depth == 0)
                {
                    if (hasPiece)
                        pieces.Add(piece.ToString());
                    piece.Length = 0;
                    hasPiece = false;
                }
                else
                {
                    if (c == '(')
                        depth++;
                    else if (c == ')' && depth > 0)
                        depth--;
                    piece.Append(c);
                    hasPiece = true;
                }
            }
            if (hasPiece)
                pieces.Add(piece.ToString());
            return pieces;
        }

        /// <summary>
        /// The items of a FETCH response as name and value, e.g. "* 3 FETCH (UID 7 FLAGS (\Seen))"
        /// gives UID = 7 and FLAGS = (\Seen). Names are upper-cased.
        /// </summary>
        public static Dictionary<string, string> ExtractParams(string line)
        {
            Dictionary<string, string> parms = new Dictionary<string, string>();
            int fetch = line.ToUpperInvariant().IndexOf(" FETCH (");
            if (fetch == -1)
                return parms;

            string items = line.Substring(fetch + " FETCH (".Length);
            if (items.EndsWith(")"))
                items = items.Substring(0, items.Length - 1);

            List<string> pieces = IntelligentSplitWithParenth(items);
            for (int i = 0; i + 1 < pieces.Count; i += 2)
                parms[pieces[i].ToUpperInvariant()] = pieces[i + 1];
            return parms;
        }

        /// <summary>
        /// Reads the FETCH responses among the lines into messages by UID. A literal ({n} at the
        /// end of a line) takes the next n bytes of the lines and becomes the message's Body.
        /// </summary>
        public static Dictionary<int, MetaMessage> ParseFetch(ImapClientResponseLine[] lines)
        {
            Dictionary<int, MetaMessage> messages = new Dictionary<int, MetaMessage>();
            int i = 0;
            while (i < lines.Length)
            {
                string text = lines[i++].line;
                if (!text.StartsWith("*") || text.ToUpperInvariant().IndexOf(" FETCH (") == -1)
                    continue;

                string body = null;
                int literalSize;
                while (TryGetLiteralSize(text, out literalSize))
                {
                    text = text.Substring(0, text.LastIndexOf('{')) + "\"\"";
                    StringBuilder literal = new StringBuilder();
                    while (literal.Length < literalSize && i < lines.Length)
                    {
                        ImapClientResponseLine next = lines[i++];
                        string raw = next.line + (next.length > next.line.Length + 1 ? "\r\n" : "\n");
                        int wanted = literalSize - literal.Length;
                        if (raw.Length <= wanted)
                        {
                            literal.Append(raw);
                        }
                        else
                        {
                            literal.Append(raw.Substring(0, wanted));
                            text += raw.Substring(wanted).TrimEnd('\r', '\n');
                        }
                    }
                    body = literal.ToString();

                    // What follows the literal (the closing parenthesis or more items) is on
                    // the next line when the literal ended with its own line break.
                    if (literal.Length == literalSize && !text.TrimEnd().EndsWith(")") && i < lines.Length && !lines[i].line.StartsWith("*"))
                        text += lines[i++].line;
                }

                Dictionary<string, string> parms = ExtractParams(text);
                int uid;
                if (parms.ContainsKey("UID") && int.TryParse(parms["UID"], out uid))
                {
                    MetaMessage message = new MetaMessage(uid);
                    if (body != null)
                        message.Body = body;
                    messages[uid] = message;
                }
            }
            return messages;
        }

        private static bool TryGetLiteralSize(string text, out int size)
        {
            size = 0;
            if (!text.EndsWith("}"))
                return false;
            int open = text.LastIndexOf('{');
            return open != -1 && int.TryParse(text.Substring(open + 1, text.Length - open - 2), out size);
        }
    }
}
