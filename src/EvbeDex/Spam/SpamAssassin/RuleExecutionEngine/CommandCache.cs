using System;
using System.Collections.Generic;
using EvbeDex.Spam.SpamAssassin.RuleExecutionEngine.Commands;
using EvbeDex.Spam.SpamAssassin.RuleParser;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine
{
    /// <summary>
    /// The rules in use, built from a rule set. Rules this engine cannot run (eval: tests,
    /// patterns .NET cannot compile) are left out.
    /// </summary>
    public static class CommandCache
    {
        private static Dictionary<string, CommandBase> commands = new Dictionary<string, CommandBase>(StringComparer.Ordinal);

        public static Dictionary<string, CommandBase> Commands
        {
            get { return commands; }
        }

        public static void LoadFromRuleSet(RuleSet rules)
        {
            Dictionary<string, CommandBase> loaded = new Dictionary<string, CommandBase>(StringComparer.Ordinal);
            foreach (RuleDefinition rule in rules.Rules.Values)
            {
                CommandBase command;
                try
                {
                    command = Create(rule);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                if (command == null)
                    continue;
                command.Name = rule.Name;
                command.Description = rule.Description;
                command.Score = rule.Score ?? DefaultScore(rule.Name);
                loaded[rule.Name] = command;
            }
            commands = loaded;
        }

        private static CommandBase Create(RuleDefinition rule)
        {
            if (rule.Expression.StartsWith("eval:", StringComparison.Ordinal))
                return null;
            switch (rule.Kind)
            {
                case "header": return new HeaderCommand(rule.Expression);
                case "body": return new BodyCommand(rule.Expression, false);
                case "rawbody": return new BodyCommand(rule.Expression, true);
                case "full": return new FullCommand(rule.Expression);
                case "uri": return new UriCommand(rule.Expression);
                case "meta": return new MetaCommand(rule.Expression);
                default: return null;
            }
        }

        /// <summary>
        /// SpamAssassin's scores for rules without a score line: none for sub-rules, 0.01 for
        /// test rules, 1 otherwise.
        /// </summary>
        private static double DefaultScore(string name)
        {
            if (name.StartsWith("__", StringComparison.Ordinal))
                return 0;
            if (name.StartsWith("T_", StringComparison.Ordinal))
                return 0.01;
            return 1;
        }
    }
}
