using System;
using System.Collections.Generic;
using System.Xml;

namespace ZallaLio.Config
{
    /// <summary>
    /// A custom spam rule: when any of RuleItems matches the chosen part of a message (RuleSource;
    /// for a header, the header named by RuleArg), SpamWeight is added, once per hit when
    /// MatchMultiple is set.
    /// </summary>
    [Serializable]
    public class CustomBodyRule
    {
        public string RuleId = Guid.NewGuid().ToString("n");
        public string RuleName = "";
        public CustomBodyRuleType RuleType = CustomBodyRuleType.Contains;
        public CustomRuleSource RuleSource = CustomRuleSource.Body;
        public string RuleArg = "";
        public List<string> RuleItems = new List<string>();
        public int SpamWeight;
        public bool MatchMultiple;

        /// <summary>
        /// The rule items one per line, as entered.
        /// </summary>
        public string RulePreviewText
        {
            get { return string.Join("\n", RuleItems.ToArray()); }
        }

        public void WriteToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("CustomBodyRule");
            writer.WriteElementString("RuleId", RuleId);
            writer.WriteElementString("RuleName", RuleName);
            writer.WriteElementString("RuleType", ((int)RuleType).ToString());
            writer.WriteElementString("RuleSource", ((int)RuleSource).ToString());
            writer.WriteElementString("RuleArg", RuleArg);
            foreach (string item in RuleItems)
                writer.WriteElementString("RuleItem", item);
            writer.WriteElementString("SpamWeight", SpamWeight.ToString());
            writer.WriteElementString("MatchMultiple", MatchMultiple.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads from just after the CustomBodyRule start element through its end element.
        /// Values that do not parse leave the field's default.
        /// </summary>
        public static CustomBodyRule ReadFromXml(XmlTextReader reader)
        {
            CustomBodyRule rule = new CustomBodyRule();
            string currentTag = "";
            int number;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "custombodyrule")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    currentTag = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (currentTag.ToLowerInvariant())
                    {
                        case "ruleid":
                            rule.RuleId = reader.Value;
                            break;
                        case "rulename":
                            rule.RuleName = reader.Value;
                            break;
                        case "ruletype":
                            if (int.TryParse(reader.Value, out number))
                                rule.RuleType = (CustomBodyRuleType)number;
                            break;
                        case "rulesource":
                            if (int.TryParse(reader.Value, out number))
                                rule.RuleSource = (CustomRuleSource)number;
                            break;
                        case "rulearg":
                            rule.RuleArg = reader.Value;
                            break;
                        case "ruleitem":
                            rule.RuleItems.Add(reader.Value);
                            break;
                        case "spamweight":
                            if (int.TryParse(reader.Value, out number))
                                rule.SpamWeight = number;
                            break;
                        case "matchmultiple":
                            bool.TryParse(reader.Value, out rule.MatchMultiple);
                            break;
                    }
                }
            }

            return rule;
        }
    }
}
