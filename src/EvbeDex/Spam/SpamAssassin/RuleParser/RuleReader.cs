using System;
using System.Globalization;
using System.IO;

namespace EvbeDex.Spam.SpamAssassin.RuleParser
{
    /// <summary>
    /// Reads SpamAssassin rule files (*.cf): header, body, rawbody, full, uri and meta tests
    /// with their describe and score lines. Other lines (tflags, plugins, if/endif...) are
    /// passed over; a later definition of a rule replaces an earlier one.
    /// </summary>
    public class RuleReader
    {
        public RuleSet GetRules(string[] files)
        {
            RuleSet rules = new RuleSet();
            foreach (string file in files)
            {
                foreach (string rawLine in File.ReadAllLines(file))
                    ReadLine(rules, rawLine);
            }
            return rules;
        }

        private static void ReadLine(RuleSet rules, string rawLine)
        {
            string line = StripComment(rawLine).Trim();
            if (line.Length == 0)
                return;

            string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3)
                return;
            string keyword = parts[0].ToLowerInvariant();
            string name = parts[1];
            string rest = parts[2].Trim();

            switch (keyword)
            {
                case "header":
                case "body":
                case "rawbody":
                case "full":
                case "uri":
                case "meta":
                    RuleDefinition rule = rules.GetOrAdd(name);
                    rule.Kind = keyword;
                    rule.Expression = rest;
                    break;
                case "describe":
                    rules.GetOrAdd(name).Description = rest;
                    break;
                case "score":
                    double score;
                    string first = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    if (double.TryParse(first, NumberStyles.Float, CultureInfo.InvariantCulture, out score))
                        rules.GetOrAdd(name).Score = score;
                    break;
            }
        }

        /// <summary>
        /// Drops a "#" comment; "\#" is a literal "#".
        /// </summary>
        private static string StripComment(string line)
        {
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '#' && (i == 0 || line[i - 1] != '\\'))
                    return line.Substring(0, i);
            }
            return line;
        }
    }
}
