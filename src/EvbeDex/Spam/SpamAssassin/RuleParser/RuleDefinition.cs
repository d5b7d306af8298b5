namespace EvbeDex.Spam.SpamAssassin.RuleParser
{
    /// <summary>
    /// One SpamAssassin rule as written: its kind ("header", "body", "rawbody", "full", "uri",
    /// "meta"), its test text, description and score.
    /// </summary>
    public class RuleDefinition
    {
        public string Name = "";
        public string Kind = "";
        public string Expression = "";
        public string Description = "";
        public double? Score;
    }
}
