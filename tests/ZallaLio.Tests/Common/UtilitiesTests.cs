using System;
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

		[Fact]
		public void ForegroundIsLightOnlyOverDarkColors()
		{
			Assert.Equal("#FFFFFF", ColorFunctions.CalculateForeground("#1F3A93"));
			Assert.Equal("#333333", ColorFunctions.CalculateForeground("#FFE08A"));
			Assert.Equal("white", ColorFunctions.CalculateForeground("#808080", "black", "white", 0.6f));
			Assert.Equal("black", ColorFunctions.CalculateForeground("#808080", "black", "white", 0.43f));
			Assert.False(ColorFunctions.IsDarkBackground("not a colour"));
			Assert.Equal("26:05", new TimeSpanMinutesOnly(new TimeSpan(1, 2, 5, 59)).ToString());
		}
	}
}
