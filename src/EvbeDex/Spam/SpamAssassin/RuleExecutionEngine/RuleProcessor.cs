using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine
{
    /// <summary>
    /// Runs the cached rules over a message.
    /// </summary>
    public class RuleProcessor
    {
        /// <summary>
        /// The scoring rules the message hits (sub-rules and rules scoring 0 are left out).
        /// </summary>
        public Dictionary<CommandBase, RuleProcessingContext> GetTestResults(MessageContext messageContext)
        {
            Dictionary<string, CommandBase> commands = CommandCache.Commands;
            RuleProcessingContext context = new RuleProcessingContext(messageContext, commands);
            Dictionary<CommandBase, RuleProcessingContext> results = new Dictionary<CommandBase, RuleProcessingContext>();
            foreach (CommandBase command in commands.Values)
            {
                if (command.Score != 0 && !command.Name.StartsWith("__", StringComparison.Ordinal) && context.Hit(command.Name))
                    results[command] = context;
            }
            return results;
        }

        /// <summary>
        /// One line per rule hit: its name and score, with its description when asked for.
        /// </summary>
        public List<string> GetFailedTestList(Dictionary<CommandBase, RuleProcessingContext> results, bool withDescription)
        {
            List<string> lines = new List<string>();
            foreach (CommandBase command in results.Keys)
            {
                string line = command.Name + " (" + command.RoundedScore.ToString(CultureInfo.InvariantCulture) + ")";
                if (withDescription && command.Description.Length > 0)
                    line += " " + command.Description;
                lines.Add(line);
            }
            return lines;
        }
    }
}
