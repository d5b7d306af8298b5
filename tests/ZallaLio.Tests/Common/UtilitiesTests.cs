using EvbeDex.Common.Utilities;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class UtilitiesTests
	{
		[Fact]
		public void PasswordHashValidatesOnlyTheSamePassword()
		{
			string hash = PasswordHash.CreateHash("s3cret!");
			Assert.NotEqual(hash, PasswordHash.CreateHash("s3cret!"));
			Assert.True(PasswordHash.ValidatePassword("s3cret!", hash));
			Assert.False(PasswordHash.ValidatePassword("s3cret?", hash));
			Assert.False(PasswordHash.ValidatePassword("s3cret!", "s3cret!"));
		}
	}
}
