using System;
using System.Globalization;
using System.IO;
using System.Threading;
using EvbeDex.Common;
using EvbeDex.Common.Text;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class ResourceManagerTests
	{
		[Fact]
		public void StringsComeFromTheLanguageFilesWithFallbacks()
		{
			string folder = "lang-" + Guid.NewGuid().ToString("N");
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
			Directory.CreateDirectory(path);
			File.WriteAllText(Path.Combine(path, "en.xml"), "<root><data name=\"RmTest_Hello\">Hello</data><data name=\"RmTest_Empty\">-NONE-</data><data name=\"RmTest_Only\">English</data></root>");
			File.WriteAllText(Path.Combine(path, "fr.xml"), "<root><data name=\"rmtest_hello\">Bonjour</data></root>");
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				ResourceManager.SetRelativeLanguageFolder(folder);
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CA");
				Assert.Equal("Bonjour", ResourceManager.GetGlobalResourceString("RMTEST_HELLO"));
				Assert.Equal("English", ResourceManager.GetGlobalResourceString("RmTest_Only"));
				Assert.Equal("", ResourceManager.GetGlobalResourceString("RmTest_Empty"));
				Assert.Equal("<font color=red>[RmTest_Missing]</font>", ResourceManager.GetGlobalResourceString("RmTest_Missing"));
				Assert.Equal("RmTest_Missing", ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent("RmTest_Missing"));
				Assert.Equal("Bonjour", ResourceManager.GetGlobalResourceString("RmTest_Hello", "RmTest_"));
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
				ResourceManager.SetRelativeLanguageFolder(Path.Combine("Skins", "_languages"));
				Directory.Delete(path, true);
			}
		}

		[Fact]
		public void EmailRulesTellListsFromSingleAddresses()
		{
			Assert.True(EmailParser.IsValidEmail("jo@example.com; \"Smith, Al\" <al@example.com>"));
			Assert.False(EmailParser.IsValidSingleEmail("jo@example.com, al@example.com"));
			Assert.True(EmailParser.IsValidSingleEmail("Jo <jo@example.com>"));
			Assert.False(EmailParser.IsValidEmail("jo@example.com, nobody"));
			Assert.False(EmailParser.IsValidEmail(" "));
		}

		[Fact]
		public void LongWordsGetBreaksOutsideTagsAndEntities()
		{
			Assert.Equal("abcd<wbr>efgh<wbr>ij kl", TextHelper.InsertWBRsIntoHtml("abcdefghij kl", 4));
			Assert.Equal("<b class=\"x\">ab&amp;c<wbr>d</b>", TextHelper.InsertWBRsIntoHtml("<b class=\"x\">ab&amp;cd</b>", 4));
		}
	}
}
