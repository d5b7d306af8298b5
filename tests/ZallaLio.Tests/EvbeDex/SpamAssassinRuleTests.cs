using System.IO;
using System.Linq;
using EvbeDex.Spam.SpamAssassin;
using EvbeDex.Spam.SpamAssassin.RuleExecutionEngine;
using EvbeDex.Spam.SpamAssassin.RuleParser;
using Xunit;

namespace ZallaLio.Tests.EvbeDex
{
	public class SpamAssassinRuleTests
	{
		private const string Rules =
			"header   FREE_SUBJ  Subject =~ /\\bfree\\b/i\n" +
			"describe FREE_SUBJ  Subject says free\n" +
			"score    FREE_SUBJ  1.5\n" +
			"body     __MONEY    /m[o0]ney/i\n" +
			"uri      __SHADY    /shady\\.example/\n" +
			"meta     MONEY_LINK __MONEY && __SHADY\n" +
			"score    MONEY_LINK 2.0\n" +
			"header   NO_DATE    Date =~ /^$/ [if-unset: ]\n" +
			"score    NO_DATE    0.5 0.6 0.7 0.8\n" +
			"body     EVAL_RULE  eval:check_something()\n" +
			"body     NOT_HIT    /lottery/\n";

		private const string Message =
			"From: a@example.test\r\nSubject: FREE stuff\r\nDate: Sun, 13 Dec 2026 10:00:00 +0000\r\n" +
			"Content-Type: text/plain\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n" +
			"Make m=30ney at http://shady.example/join now.\r\n";

		[Fact]
		public void RulesHitAndScoreAsWritten()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			try
			{
				File.WriteAllText(Path.Combine(dir, "rules.cf"), Rules);
				File.WriteAllText(Path.Combine(dir, "msg.eml"), Message);
				CommandCache.LoadFromRuleSet(new RuleReader().GetRules(new[] { Path.Combine(dir, "rules.cf") }));
				MessageContext context = new MessageContext();
				context.Load(Path.Combine(dir, "msg.eml"));

				RuleProcessor processor = new RuleProcessor();
				var results = processor.GetTestResults(context);

				Assert.Equal(new[] { "FREE_SUBJ", "MONEY_LINK" }, results.Keys.Select(c => c.Name).OrderBy(n => n));
				Assert.Equal(3.5, results.Sum(r => r.Key.RoundedScore));
				Assert.Contains("FREE_SUBJ (1.5) Subject says free", processor.GetFailedTestList(results, true));
				Assert.False(CommandCache.Commands.ContainsKey("EVAL_RULE"));
				Assert.Contains("shady.example", context.MessageUris);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
