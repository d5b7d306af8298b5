using EvbeDex.Common;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.Text;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class ExtensionTests
	{
		[Fact]
		public void PasswordsRoundTripThroughBlowfish()
		{
			string saved = CryptographyHelper.EncodeToBase64(CryptographyHelper.EncryptionAlgorithm.Blowfish, "key-one", "s3cret");
			Assert.NotEqual("s3cret", saved);
			Assert.Equal("s3cret", CryptographyHelper.DecodeFromBase64(0, "key-one", saved));
			Assert.Equal(TextHelper.HashString("abc"), "abc".HashString());
			Assert.Equal(96354, TextHelper.HashString("abc"));
		}

		[Fact]
		public void FolderNamesRoundTripThroughStorageForm()
		{
			Assert.Equal("Inbox\\a%2Fb%3A c", FolderNameTranslater.Translate("Inbox\\a/b: c"));
			Assert.Equal("Inbox\\a/b: c", FolderNameTranslater.UnTranslate("Inbox\\a%2Fb%3A c"));
		}
	}
}
