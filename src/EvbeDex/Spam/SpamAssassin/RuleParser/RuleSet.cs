using System;
using System.Collections.Generic;

namespace EvbeDex.Spam.SpamAssassin.RuleParser
{
    /// <summary>
    /// The rules read from a set of rule files, by name.
    /// </summary>
    public class RuleSet
    {
        public readonly Dictionary<string, RuleDefinition> Rules = new Dictionary<string, RuleDefinition>(StringComparer.Ordinal);

        public RuleDefinition GetOrAdd(string name)
        {
            RuleDefinition rule;
            if (!Rules.TryGetValue(name, out rule))
                Rules[name] = rule = new RuleDefinition { Name = name };
            return rule;
        }
    }
}
