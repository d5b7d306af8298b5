using Xunit;

namespace ZallaLio.Tests.Web
{
	// The EWS folder writer sends EffectiveRights (Delete/Modify/Read) as xs:boolean digits.
	public class WEwsATests
	{
		[Fact]
		public void ToIntString_WritesBooleanAsDigit()
		{
			Assert.Equal("1", global::EvbeDex.BoolExtensions.ToIntString(true));
			Assert.Equal("0", global::EvbeDex.BoolExtensions.ToIntString(false));
		}
	}
}
