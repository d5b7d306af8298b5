namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SQLite;
	using System.Linq;

	using global::ZallaLio.Config.MailingLists;

	using EvbeDex.MailStore.Data.SQLite;

	/// <summary>
	/// Repository class for PosterBlacklist
	/// </summary>
	public class PosterBlacklistRepository : MailingListRepositoryBase<PosterBlacklistEntry>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="domainPath">the path to the domain the mailing list repository will be operating on</param>
		public PosterBlacklistRepository( string domainPath )
			: base( domainPath )
		{
		}

		/// <summary>
		/// Gets the associated table name for the mailing list blacklist
		/// </summary>
		protected override string TableName
		{
			get { return "MailingListPosterBlacklist"; }
		}

		/// <summary>
		/// Saves the list to the poster blacklist repository
		/// </summary>
		/// <param name="toSave">The entry we want to save</param>
		/// <returns>The id of the saved entry</returns>
		public override int Save( PosterBlacklistEntry toSave )
		{
			// Only an ID of exactly 0 inserts; any other value, negative included, updates.
			if( toSave.ID == 0 )
			{
				return Convert.ToInt32( SQLiteHelper.ExecuteScalar( this.ConnectionString, @"INSERT INTO MailingListPosterBlackList (MailingListID, EmailAddress) VALUES (?,?); SELECT last_insert_rowid();", toSave.MailingListID, toSave.EmailAddress ) );
			}
			else
			{
				SQLiteHelper.ExecuteNonQuery( this.ConnectionString, @"UPDATE MailingListPosterBlackList SET MailingListID=?, EmailAddress=? WHERE ID=?", toSave.MailingListID, toSave.EmailAddress, toSave.ID );
				return toSave.ID;
			}
		}

		/// <summary>
		/// The default reader method
		/// </summary>
		/// <param name="reader">the reader to process</param>
		/// <returns>A list of simple data objects of the poster blacklist</returns>
		protected override IEnumerable<PosterBlacklistEntry> DefaultReaderMethod( IDataReader reader )
		{
			return this.ProcessReader<PosterBlacklistEntry>( reader, r => new PosterBlacklistEntry
			{
				EmailAddress = r.ReadString( "EmailAddress" ),
				ID = r.ReadInt32( "ID" ),
				MailingListID = r.ReadInt32( "MailingListID" )
			} );
		}

		/// <summary>
		/// The default reader method (first or default)
		/// </summary>
		/// <param name="reader">the reader to process</param>
		/// <returns>A single simple data object of the poster blacklist</returns>
		protected override PosterBlacklistEntry DefaultReaderMethodFirstOrDefault( IDataReader reader )
		{
			return this.ProcessReaderFirstOrDefault<PosterBlacklistEntry>( reader, r => new PosterBlacklistEntry
			{
				EmailAddress = r.ReadString( "EmailAddress" ),
				ID = r.ReadInt32( "ID" ),
				MailingListID = r.ReadInt32( "MailingListID" )
			} );
		}

		/// <summary>
		/// Checks to see if a given email address is already on the blacklist and corresponds to the given mailing list
		/// </summary>
		/// <param name="listID">the mailing list in question</param>
		/// <param name="address">the address in question</param>
		/// <returns>true if the address is blacklisted for the list</returns>
		public bool IsBlacklisted( int listID, string address )
		{
			// LIKE makes the address match ignore ASCII case, but '%' and '_' in the address act
			// as wildcards.
			Int32 blacklistAddressCount = Convert.ToInt32( SQLiteHelper.ExecuteScalar( this.ConnectionString, "SELECT count(*) FROM MailingListPosterBlacklist WHERE MailingListID=? AND EmailAddress like ?", listID, address ) );
			return blacklistAddressCount > 0;
		}

		/// <summary>
		/// Gets all the blacklisted users for a given mailing list
		/// </summary>
		/// <param name="listId">the list id to lookup</param>
		/// <returns>a list of blacklisted users</returns>
		public List<PosterBlacklistEntry> GetMailListBlackListedUsers( int listId )
		{
			IDataReader reader = SQLiteHelper.ExecuteReader( this.ConnectionString, "SELECT * FROM MailingListPosterBlacklist WHERE MailingListID = ?", listId );
			return this.DefaultReaderMethod( reader ).ToList();
		}

		/// <summary>
		/// Deletes the records from the repository
		/// </summary>
		/// <param name="listId"></param>
		/// <param name="idsToDelete"></param>
		public void BulkDelete( int listId, List<int> idsToDelete )
		{
			using( SQLiteConnection conn = new SQLiteConnection( ConnectionString ) )
			{
				conn.Open();
				// This runs without a transaction, so each delete commits on its own. The list ID
				// limits deletes to rows of that list.
				using( SQLiteCommand command = new SQLiteCommand( "DELETE FROM MailingListPosterBlacklist WHERE ID=? AND MailingListID=?", conn ) )
				{
					SQLiteParameter listIdParam = command.CreateParameter();
					listIdParam.Value = listId;
					
					SQLiteParameter idParam = command.CreateParameter();

					// Parameters are positional, so idParam must be added first to bind the ID
					// placeholder, then listIdParam for MailingListID.
					command.Parameters.Add( idParam );
					command.Parameters.Add( listIdParam );

					foreach( int id in idsToDelete )
					{
						idParam.Value = id;
						command.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>
		/// Inserts many Poster Blacklist entries into the repository
		/// </summary>
		/// <param name="blacklist"></param>
		/// <param name="clear">If true, will clear out all current entries</param>
		public void BulkInsert( List<PosterBlacklistEntry> blacklist, bool clear )
		{
			if( clear )
			{
				// Clearing runs outside the insert transaction. It removes every list's entries,
				// and if the later inserts fail, the table stays empty.
				SQLiteHelper.ExecuteNonQuery( this.ConnectionString, @"Delete From MailingListPosterBlacklist" );
			}

			using( SQLiteConnection conn = new SQLiteConnection( ConnectionString ) )
			using( SQLiteCommand command = conn.CreateCommand() )
			{
				command.CommandText = @"INSERT INTO MailingListPosterBlacklist (MailingListID, EmailAddress) VALUES (?,?);";

				SQLiteParameter listIdParam = command.CreateParameter();
				SQLiteParameter emailAddressParam = command.CreateParameter();

				command.Parameters.Add( listIdParam );
				command.Parameters.Add( emailAddressParam );

				conn.Open();
				// All inserts share one transaction and are committed together.
				using( SQLiteTransaction trans = conn.BeginTransaction() )
				{
					foreach( PosterBlacklistEntry item in blacklist )
					{
						listIdParam.Value = item.MailingListID;
						emailAddressParam.Value = item.EmailAddress;
						command.ExecuteNonQuery();
					}

					trans.Commit();
				}

				conn.Close();
			}
		}
		/// <summary>
		/// Deletes the entry from its list's poster blacklist
		/// </summary>
		public override void Delete( PosterBlacklistEntry toDelete )
		{
			SQLiteHelper.ExecuteNonQuery( this.ConnectionString, "DELETE FROM MailingListPosterBlacklist WHERE ID=? AND MailingListID=?", toDelete.ID, toDelete.MailingListID );
		}
	}
}
