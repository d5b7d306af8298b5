using System.Linq;
using TcpServerLib.SMTP;
using Xunit;

namespace ZallaLio.Tests.Servers
{
	// The parsing of MAIL and RCPT arguments that SMTPSession relies on.
	public class SmtpArgumentsTests
	{
		[Fact]
		public void MailArgumentsJoinSpacedSeparators()
		{
			Parameter[] args = ParameterParser.Parse("FROM: <a@remote.test> SIZE = 100", new[] { "FROM:", "SIZE=" }, new[] { ":", "=" });

			Assert.Equal(new[] { "FROM:|<a@remote.test>", "SIZE=|100" }, args.Select(p => p.Name + "|" + p.ValueStr));
		}

		[Fact]
		public void RecipientIsLowerCasedAndNeedsAnAddress()
		{
			Parameter[] args;
			Assert.True(ParameterParser.ParseRecipientArguments("TO:<Bob@Servers.Test> SIZE=100", out args));
			Assert.Equal(new[] { "to|bob@servers.test", "size|100" }, args.Select(p => p.Name + "|" + p.ValueStr));

			Assert.True(ParameterParser.ParseRecipientArguments("TO:<postmaster>", out args));
			Assert.Equal("postmaster", args.Single().ValueStr);

			Assert.False(ParameterParser.ParseRecipientArguments("TO:<nobody>", out args));
			Assert.Empty(args);
		}
	}
}
