using System.Text.RegularExpressions;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine.Commands
{
    /// <summary>
    /// A uri rule: hits when any link found in the text parts matches.
    /// </summary>
    public class UriCommand : CommandBase
    {
        private readonly Regex pattern;

        public UriCommand(string expression)
        {
            string rest;
            pattern = ParsePattern(expression, out rest);
        }

        public override bool Test(RuleProcessingContext context)
        {
            foreach (string uri in context.Message.MessageUris)
            {
                if (IsMatch(pattern, uri))
                    return true;
            }
            return false;
        }
    }
}
