using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Spam.SpamAssassin.RuleExecutionEngine
{
    /// <summary>
    /// One message being tested: the outcome of each rule, worked out once on first need (meta
    /// rules ask for the rules they name), and the texts the rules look at.
    /// </summary>
    public class RuleProcessingContext
    {
        public readonly MessageContext Message;
        private readonly Dictionary<string, CommandBase> commands;
        private readonly Dictionary<string, bool> outcomes = new Dictionary<string, bool>(StringComparer.Ordinal);
        private readonly HashSet<string> running = new HashSet<string>(StringComparer.Ordinal);
        private string bodyText;
        private string rawBodyText;

        public RuleProcessingContext(MessageContext message, Dictionary<string, CommandBase> commands)
        {
            Message = message;
            this.commands = commands;
        }

        /// <summary>
        /// Whether the named rule hits; an unknown rule (or one that names itself) does not.
        /// </summary>
        public bool Hit(string name)
        {
            bool outcome;
            if (outcomes.TryGetValue(name, out outcome))
                return outcome;
            CommandBase command;
            if (!commands.TryGetValue(name, out command) || !running.Add(name))
                return false;
            try
            {
                outcome = command.Test(this);
            }
            catch (Exception)
            {
                outcome = false;
            }
            running.Remove(name);
            outcomes[name] = outcome;
            return outcome;
        }

        /// <summary>
        /// The subject and the text of the text parts (HTML without tags), as body rules see it.
        /// </summary>
        public string BodyText
        {
            get
            {
                if (bodyText == null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(Message.Header == null ? "" : Message.Header["subject"]).Append('\n');
                    foreach (MessageContext.TextPartInfo part in Message.KnownTextPartStrings.Values)
                        sb.Append(part.PlainText).Append('\n');
                    bodyText = sb.ToString();
                }
                return bodyText;
            }
        }

        /// <summary>
        /// The decoded text parts with their HTML left in, as rawbody rules see it.
        /// </summary>
        public string RawBodyText
        {
            get
            {
                if (rawBodyText == null)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (MessageContext.TextPartInfo part in Message.KnownTextPartStrings.Values)
                        sb.Append(part.HtmlText.Length > 0 ? part.HtmlText : part.PlainText).Append('\n');
                    rawBodyText = sb.ToString();
                }
                return rawBodyText;
            }
        }
    }
}
