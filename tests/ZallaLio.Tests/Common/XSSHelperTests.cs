using EvbeDex.Common.XSS;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class XSSHelperTests
	{
		[Fact]
		public void ScriptTextCannotCloseItsStringOrBlock()
		{
			Assert.Equal("it\\'s \\x3c/script\\x3e \\\\", XSSHelper.SanitizeForScript("it's </script> \\"));
			Assert.Equal("", XSSHelper.SanitizeForScript(null));
		}

		[Fact]
		public void LinksWithOtherSchemesBecomeHash()
		{
			Assert.Equal("#", XSSHelper.SanitizeForAHref(" javascript:alert(1)"));
			Assert.Equal("https://example.test/?a=1&amp;b=2", XSSHelper.SanitizeForAHref("https://example.test/?a=1&b=2"));
			Assert.Equal("/page?x=a:b", XSSHelper.SanitizeForAHref("/page?x=a:b"));
		}
	}
}
