using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvbeDex.ZallaLio.Mime;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine.Commands
{
    /// <summary>
    /// A header rule: "Name =~ /re/", "Name !~ /re/" (optionally "[if-unset: text]") or
    /// "exists:Name". Name may be ALL (the whole header), ToCc, or carry :raw, :addr or :name.
    /// Several fields of one name are tested as one text, a line each.
    /// </summary>
    public class HeaderCommand : CommandBase
    {
        private static readonly Regex AddressPattern = new Regex(@"<([^>]*)>|([^\s<>""]+@[^\s<>""]+)");

        private readonly string headerName;
        private readonly string modifier = "";
        private readonly bool exists;
        private readonly bool negate;
        private readonly Regex pattern;
        private readonly string ifUnset;

        public HeaderCommand(string expression)
        {
            if (expression.StartsWith("exists:", StringComparison.OrdinalIgnoreCase))
            {
                exists = true;
                headerName = expression.Substring(7).Trim();
                return;
            }

            Match op = Regex.Match(expression, @"^(\S+)\s*(=~|!~)\s*");
            if (!op.Success)
                throw new ArgumentException("Unknown header test");
            headerName = op.Groups[1].Value;
            int colon = headerName.IndexOf(':');
            if (colon > 0)
            {
                modifier = headerName.Substring(colon + 1).ToLowerInvariant();
                headerName = headerName.Substring(0, colon);
            }
            negate = op.Groups[2].Value == "!~";

            string rest;
            pattern = ParsePattern(expression.Substring(op.Length), out rest);
            Match unset = Regex.Match(rest, @"\[if-unset:\s*(.*)\]");
            if (unset.Success)
                ifUnset = unset.Groups[1].Value;
        }

        public override bool Test(RuleProcessingContext context)
        {
            MessageContext message = context.Message;
            if (exists)
                return Values(message, headerName).Count > 0;

            string text;
            if (headerName.Equals("ALL", StringComparison.OrdinalIgnoreCase))
                text = message.RawHeaderText;
            else
            {
                List<string> values = headerName.Equals("ToCc", StringComparison.OrdinalIgnoreCase)
                    ? Join(Values(message, "To"), Values(message, "Cc"))
                    : Values(message, headerName);
                text = values.Count == 0 ? (ifUnset ?? "") : string.Join("\n", values.ToArray());
            }
            return IsMatch(pattern, text) != negate;
        }

        private List<string> Values(MessageContext message, string name)
        {
            List<string> values = new List<string>();
            if (message.Header == null)
                return values;
            for (int i = 0; i < message.Header.Fields.Count; i++)
            {
                RFC2822HeaderField field = message.Header.Fields[i];
                if (!field.Name.Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                    continue;
                string value = modifier == "raw" ? field.Value : field.UnfoldedValue.Trim();
                if (modifier == "addr")
                {
                    Match address = AddressPattern.Match(value);
                    value = !address.Success ? value : address.Groups[1].Success ? address.Groups[1].Value : address.Groups[2].Value;
                }
                else if (modifier == "name")
                {
                    int angle = value.IndexOf('<');
                    value = angle < 0 ? "" : value.Substring(0, angle).Trim().Trim('"');
                }
                values.Add(value);
            }
            return values;
        }

        private static List<string> Join(List<string> first, List<string> second)
        {
            first.AddRange(second);
            return first;
        }
    }
}
