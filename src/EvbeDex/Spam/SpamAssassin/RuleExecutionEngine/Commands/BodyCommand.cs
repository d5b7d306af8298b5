using System;
using System.Text.RegularExpressions;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine.Commands
{
    /// <summary>
    /// A body rule (subject and text without HTML tags) or rawbody rule (decoded text parts
    /// with their HTML).
    /// </summary>
    public class BodyCommand : CommandBase
    {
        private readonly Regex pattern;
        private readonly bool raw;

        public BodyCommand(string expression, bool raw)
        {
            string rest;
            pattern = ParsePattern(expression, out rest);
            this.raw = raw;
        }

        public override bool Test(RuleProcessingContext context)
        {
            return IsMatch(pattern, raw ? context.RawBodyText : context.BodyText);
        }
    }
}
