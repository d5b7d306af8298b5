using System.IO;
using System.Text;
using EvbeDex.Common.IO.Csv;
using Xunit;

namespace ZallaLio.Tests.Common
{
	public class CsvTests
	{
		[Fact]
		public void WrittenRowsReadBackField()
		{
			var sb = new StringBuilder();
			var writer = new CsvWriter(sb);
			writer.Headers.AddRange(new[] { "EmailAddress", "Name" });
			writer.WriteHeader();
			writer.Write(new[] { "jo@example.test", "Smith, \"Jo\"\r\nJr" });
			writer.Close();
			Assert.StartsWith("EmailAddress,Name\r\njo@example.test,\"Smith, \"\"Jo\"\"", sb.ToString());

			var reader = new CSVReader(new MemoryStream(Encoding.UTF8.GetBytes(sb + "\r\n")));
			Assert.Equal(new[] { "EmailAddress", "Name" }, reader.GetCSVLine());
			Assert.Equal(new[] { "jo@example.test", "Smith, \"Jo\"\r\nJr" }, reader.GetCSVLine());
			Assert.Null(reader.GetCSVLine());
		}
	}
}
