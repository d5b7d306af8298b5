using System.Text.RegularExpressions;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine.Commands
{
    /// <summary>
    /// A full rule: the whole message as received, header and undecoded body.
    /// </summary>
    public class FullCommand : CommandBase
    {
        private readonly Regex pattern;

        public FullCommand(string expression)
        {
            string rest;
            pattern = ParsePattern(expression, out rest);
        }

        public override bool Test(RuleProcessingContext context)
        {
            return IsMatch(pattern, context.Message.RawHeaderText + context.Message.RawBody);
        }
    }
}
