using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace EvbeDex.ZallaLio.MailStore.MailingLists
{
	/// <summary>
	/// Base for one versioned migration step run against a domain's mailing list database.
	/// </summary>
	public abstract class MigrationSupplementBase
	{
		public const string MailingListDBFileName = "mailinglist.db";

		/// <summary>
		/// The version number of the migration supplement
		/// </summary>
		public abstract int VersionNumber { get; }

		/// <summary>
		/// Executes the current migration supplement
		/// </summary>
		/// <param name="domainPath">The domain path to execute on</param>
		/// <param name="domainName">The domain name assicated with the domain path</param>
		/// <param name="connectionString">SQLite connection string to the mailing list file, if you want to use it in the SupplementActual</param>
		public abstract void Execute(string domainPath, string domainName, string connectionString);

		/// <summary>
		/// Creates a connection string from the domain path to the mailing list SQLite file
		/// </summary>
		/// <param name="domainPath">domain path to build connection with</param>
		/// <returns></returns>
		protected string ConnectionString(string domainPath)
		{
			// Dates are stored as ticks, so every reader of this file must use the same
			// DateTimeFormat or stored dates will be read incorrectly.
			var builder = new SQLiteConnectionStringBuilder
			{
				DataSource = Path.Combine(domainPath, MailingListDBFileName),
				DateTimeFormat = SQLiteDateFormats.Ticks,
				Version = 3
			};

			return builder.ToString();
		}
	}
}
