using EvbeDex.Common;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class ParserTests
	{
		[Fact]
		public void SplitsAddressIntoUserAndDomain()
		{
			Assert.Equal("example.test", Parser.StripDomain("jo@example.test"));
			Assert.Equal("jo", Parser.StripUserName("jo@example.test"));
			Assert.Equal("", Parser.StripDomain("postmaster"));
			Assert.Equal("postmaster", Parser.StripUserName("postmaster"));
		}

		[Fact]
		public void TakesBareAddressAndDisplayName()
		{
			Assert.Equal("jo@example.test", Parser.StripAddress("\"Jo\" <jo@example.test>"));
			Assert.Equal("jo@example.test", Parser.StripAddress(" jo@example.test "));
			Assert.Equal("Jo", Parser.GetFriendlyEmail("\"Jo\" <jo@example.test>"));
			Assert.Equal("jo@example.test", Parser.GetFriendlyEmail("<jo@example.test>"));
		}

		[Fact]
		public void VerifyIPAcceptsOnlyWholeAddresses()
		{
			Assert.True(Parser.VerifyIP("127.0.0.1"));
			Assert.True(Parser.VerifyIP("::1"));
			Assert.False(Parser.VerifyIP("127.1"));
			Assert.False(Parser.VerifyIP("mail.example.test"));
			Assert.False(Parser.VerifyIP(""));
		}

		[Fact]
		public void VerifyEmailAcceptsOnlyOneBareAddress()
		{
			Assert.True(Parser.VerifyEmail("jo.smith+list@mail.example-one.test"));
			Assert.False(Parser.VerifyEmail("bob@-bad.test"));
			Assert.False(Parser.VerifyEmail("jo..smith@example.test"));
			Assert.False(Parser.VerifyEmail("jo smith@example.test"));
			Assert.False(Parser.VerifyEmail("\"Jo\" <jo@example.test>"));
			Assert.False(Parser.VerifyEmail("@example.test"));
		}
	}
}
