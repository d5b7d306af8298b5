using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// The vCard text form (RFC 2426 for version 3.0, the vCard 2.1 specification for 2.1): writing,
    /// reading and the CardDAV text tests (RFC 6352 10.5).
    /// </summary>
    public partial class VCard
    {
        /// <summary>
        /// One content line: NAME;PARAM=VALUE:value
        /// </summary>
        private class Line
        {
            public string Name = "";
            public Dictionary<string, List<string>> Parameters = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            public string Value = "";

            public List<string> Types
            {
                get
                {
                    List<string> types;
                    return Parameters.TryGetValue("TYPE", out types) ? types : new List<string>();
                }
            }
        }

        /// <summary>
        /// The card as vCard text in its Version's syntax (CRLF line ends, lines folded at 75 characters)
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteLine(sb, "BEGIN", null, "VCARD");
            WriteLine(sb, "VERSION", null, Version);
            if (Name != null)
                WriteLine(sb, "N", null, Join(Name.FamilyName, Name.GivenName, Name.AdditionalNames, Name.Prefix, Name.Suffix));
            // FN is required in 3.0: the name's parts stand in for an empty one.
            string formattedName = FormattedName;
            if (string.IsNullOrEmpty(formattedName) && Name != null)
                formattedName = string.Join(" ", new[] { Name.Prefix, Name.GivenName, Name.AdditionalNames, Name.FamilyName, Name.Suffix }.Where(p => p.Length > 0));
            if (!string.IsNullOrEmpty(formattedName) || Version != "2.1")
                WriteLine(sb, "FN", null, Escape(formattedName ?? ""));
            if (!string.IsNullOrEmpty(SortString) && Version != "2.1")
                WriteLine(sb, "SORT-STRING", null, Escape(SortString));
            if (Org != null)
            {
                List<string> org = !string.IsNullOrEmpty(Org.Name) ? new List<string> { Org.Name, Org.Department ?? "" }
                    : Org.Values.Cast<object>().Select(v => Convert.ToString(v)).ToList();
                // An empty unit is left out: "ORG:Company".
                while (org.Count > 1 && org[org.Count - 1].Length == 0)
                    org.RemoveAt(org.Count - 1);
                WriteLine(sb, "ORG", null, Join(org.ToArray()));
            }
            if (!string.IsNullOrEmpty(Title))
                WriteLine(sb, "TITLE", null, Escape(Title));
            if (!string.IsNullOrEmpty(Note))
                WriteLine(sb, "NOTE", null, Escape(Note));
            if (!string.IsNullOrEmpty(URL))
                WriteLine(sb, "URL", null, Escape(URL));
            if (!string.IsNullOrEmpty(Categories))
                WriteLine(sb, "CATEGORIES", null, string.Join(",", Categories.Split(',').Select(c => Escape(c.Trim()))));
            if (BDay != DateTime.MinValue && BDay != DateTime.MaxValue)
                WriteLine(sb, "BDAY", null, BDay.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            foreach (Email email in AllEmails)
                WriteLine(sb, "EMAIL", email.Types, Escape(email.EmailAddress));
            foreach (Telephone telephone in AllTelephones)
                WriteLine(sb, "TEL", telephone.Types, Escape(telephone.TelephoneNumber));
            foreach (Address address in AllAddresses)
                WriteLine(sb, "ADR", address.Types, Join(address.PostOfficeBox, address.ExtendedAddress, address.StreetAddress, address.City, address.State, address.PostalCode, address.Country));
            WriteLine(sb, "END", null, "VCARD");
            return sb.ToString();
        }

        /// <summary>
        /// The first card of a vCard text (2.1 or 3.0). Properties it has no field for are passed over.
        /// </summary>
        public static VCard Parse(string text)
        {
            var card = new VCard();
            bool inCard = false;
            foreach (Line line in ReadLines(text))
            {
                if (line.Name == "BEGIN" && line.Value.Trim().Equals("VCARD", StringComparison.OrdinalIgnoreCase))
                {
                    inCard = true;
                    continue;
                }
                if (!inCard)
                    continue;
                if (line.Name == "END")
                    break;
                string[] parts;
                switch (line.Name)
                {
                    case "VERSION":
                        card.Version = line.Value.Trim();
                        break;
                    case "N":
                        parts = Split(line.Value, 5);
                        card.Name = new FullName(parts[3], parts[1], parts[2], parts[0], parts[4]);
                        break;
                    case "FN":
                        card.FormattedName = Unescape(line.Value);
                        break;
                    case "SORT-STRING":
                        card.SortString = Unescape(line.Value);
                        break;
                    case "ORG":
                        parts = Split(line.Value, 0);
                        card.Org = new Organization(parts);
                        card.Org.Name = parts.Length > 0 ? parts[0] : "";
                        card.Org.Department = parts.Length > 1 ? parts[1] : "";
                        break;
                    case "TITLE":
                        card.Title = Unescape(line.Value);
                        break;
                    case "NOTE":
                        card.Note = Unescape(line.Value);
                        break;
                    case "URL":
                        card.URL = Unescape(line.Value);
                        break;
                    case "CATEGORIES":
                        card.Categories = string.Join(",", SplitEscaped(line.Value, ',').Select(c => Unescape(c).Trim()));
                        break;
                    case "BDAY":
                        DateTime bday;
                        string value = line.Value.Trim();
                        if (DateTime.TryParseExact(value.Length >= 10 && value[4] == '-' ? value.Substring(0, 10) : value.Substring(0, Math.Min(8, value.Length)),
                            new[] { "yyyy-MM-dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out bday))
                            card.BDay = bday;
                        break;
                    case "EMAIL":
                        var email = new Email(Unescape(line.Value).Trim());
                        email.Types = string.Join(";", line.Types);
                        card.AllEmails.Add(email);
                        break;
                    case "TEL":
                        var telephone = new Telephone(Unescape(line.Value).Trim());
                        telephone.Types = string.Join(";", line.Types);
                        card.AllTelephones.Add(telephone);
                        break;
                    case "ADR":
                        parts = Split(line.Value, 7);
                        var address = new Address(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5], parts[6]);
                        address.Types = string.Join(";", line.Types);
                        card.AllAddresses.Add(address);
                        break;
                }
            }
            return card;
        }

        /// <summary>
        /// CardDAV text-match (RFC 6352 10.5.4): whether a value of the property prop (or, with
        /// param, of that parameter of it) matches text by type: "equals", "starts-with",
        /// "ends-with", else "contains"; case is ignored.
        /// </summary>
        public bool DAVSearch(string prop, string param, string type, string text)
        {
            text = text ?? "";
            foreach (Line line in PropertyLines(prop))
            {
                IEnumerable<string> values;
                if (!string.IsNullOrEmpty(param))
                {
                    List<string> paramValues;
                    values = line.Parameters.TryGetValue(param, out paramValues) ? paramValues : new List<string>();
                }
                else
                    values = new[] { Unescape(line.Value) };
                foreach (string value in values)
                {
                    bool match;
                    switch ((type ?? "").ToLowerInvariant())
                    {
                        case "equals":
                            match = value.Equals(text, StringComparison.OrdinalIgnoreCase);
                            break;
                        case "starts-with":
                            match = value.StartsWith(text, StringComparison.OrdinalIgnoreCase);
                            break;
                        case "ends-with":
                            match = value.EndsWith(text, StringComparison.OrdinalIgnoreCase);
                            break;
                        default:
                            match = value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
                            break;
                    }
                    if (match)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether the card has the property prop (and, with param, that parameter on it)
        /// </summary>
        public bool DAVSearchExists(string prop, string param)
        {
            return PropertyLines(prop).Any(line => string.IsNullOrEmpty(param) || line.Parameters.ContainsKey(param));
        }

        private List<Line> PropertyLines(string prop)
        {
            return ReadLines(ToString()).Where(line => line.Name.Equals(prop ?? "", StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// The unfolded content lines of a text. vCard 2.1 bare parameters (";HOME") are types.
        /// </summary>
        private static List<Line> ReadLines(string text)
        {
            var lines = new List<Line>();
            // Folded lines continue with a space or tab (RFC 2425 5.8.1).
            string unfolded = (text ?? "").Replace("\r\n", "\n").Replace("\n ", "").Replace("\n\t", "");
            string[] raw = unfolded.Split('\n');
            for (int i = 0; i < raw.Length; i++)
            {
                string current = raw[i];
                int colon = current.IndexOf(':');
                if (colon <= 0)
                    continue;
                var line = new Line();
                string[] head = current.Substring(0, colon).Split(';');
                // A group prefix ("item1.EMAIL") is dropped.
                line.Name = head[0].Substring(head[0].IndexOf('.') + 1).Trim().ToUpperInvariant();
                for (int p = 1; p < head.Length; p++)
                {
                    int eq = head[p].IndexOf('=');
                    string name = eq < 0 ? "TYPE" : head[p].Substring(0, eq).Trim();
                    string values = eq < 0 ? head[p] : head[p].Substring(eq + 1);
                    List<string> list;
                    if (!line.Parameters.TryGetValue(name, out list))
                        line.Parameters[name] = list = new List<string>();
                    list.AddRange(values.Trim('"').Split(',').Select(v => v.Trim()).Where(v => v.Length > 0));
                }
                string value = current.Substring(colon + 1);
                List<string> encoding;
                if (line.Parameters.TryGetValue("ENCODING", out encoding) && encoding.Any(e => e.Equals("QUOTED-PRINTABLE", StringComparison.OrdinalIgnoreCase)))
                {
                    // A soft line break ("=" at the end) joins the next line.
                    while (value.EndsWith("=") && i + 1 < raw.Length)
                        value = value.Substring(0, value.Length - 1) + raw[++i];
                    value = DecodeQuotedPrintable(value);
                }
                line.Value = value;
                lines.Add(line);
            }
            return lines;
        }

        private static string DecodeQuotedPrintable(string value)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < value.Length; i++)
            {
                int code;
                if (value[i] == '=' && i + 2 < value.Length &&
                    int.TryParse(value.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                {
                    bytes.Add((byte)code);
                    i += 2;
                }
                else
                    bytes.AddRange(Encoding.UTF8.GetBytes(value[i].ToString()));
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private void WriteLine(StringBuilder sb, string name, string types, string value)
        {
            var line = new StringBuilder(name);
            string[] typeList = (types ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (typeList.Length > 0)
            {
                // 3.0: TYPE=A,B; 2.1: ;A;B
                if (Version == "2.1")
                    line.Append(";").Append(string.Join(";", typeList));
                else
                    line.Append(";TYPE=").Append(string.Join(",", typeList));
            }
            line.Append(':').Append(value);
            string text = line.ToString();
            // Lines longer than 75 characters are folded: CRLF and a space.
            while (text.Length > 75)
            {
                sb.Append(text, 0, 75).Append("\r\n ");
                text = text.Substring(75);
            }
            sb.Append(text).Append("\r\n");
        }

        /// <summary>
        /// Escapes a text value: backslash, comma, semicolon and line breaks
        /// </summary>
        private static string Escape(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace(",", "\\,").Replace(";", "\\;").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

        private static string Unescape(string value)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    char next = value[++i];
                    sb.Append(next == 'n' || next == 'N' ? '\n' : next);
                }
                else
                    sb.Append(value[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A structured value (N, ADR, ORG) from its escaped parts
        /// </summary>
        private static string Join(params string[] parts)
        {
            return string.Join(";", parts.Select(p => Escape(p)));
        }

        /// <summary>
        /// The unescaped parts of a structured value, padded to count when count is above 0
        /// </summary>
        private static string[] Split(string value, int count)
        {
            List<string> parts = SplitEscaped(value, ';').Select(Unescape).ToList();
            while (parts.Count < count)
                parts.Add("");
            return parts.ToArray();
        }

        private static List<string> SplitEscaped(string value, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    current.Append(value[i]).Append(value[++i]);
                }
                else if (value[i] == separator)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                else
                    current.Append(value[i]);
            }
            parts.Add(current.ToString());
            return parts;
        }
    }
}
