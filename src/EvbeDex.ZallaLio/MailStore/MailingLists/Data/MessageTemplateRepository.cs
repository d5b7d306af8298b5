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
	/// Repository class for MessageTemplate
	/// </summary>
	public class MessageTemplateRepository : MailingListRepositoryBase<MessageTemplate>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="domainPath">the path to the domain the mailing list repository will be operating on</param>
		public MessageTemplateRepository( string domainPath )
			: base( domainPath )
		{
		}

		/// <summary>
		/// Gets the associated table name
		/// </summary>
		protected override string TableName
		{
			get { return "MessageTemplate"; }
		}

		/// <summary>
		/// Saves the message to the repository
		/// </summary>
		/// <param name="toSave">The message we want to save</param>
		/// <returns>The id of the saved message</returns>
		public override int Save(MessageTemplate toSave)
		{
			// EditedOn is refreshed on every save, both insert and update, before either branch
			// writes it.
			toSave.EditedOn = DateTime.Now;

			// A positive ID means the row already exists; zero or a negative ID falls through to
			// an insert.
			if( toSave.ID > 0 ) // update
			{
				// Dates are stored as DateTime ticks, which the reader methods turn back with
				// ReadDateTimeAsTicks. CreatedOn is left out so an update keeps the original
				// creation time.
				SQLiteHelper.ExecuteNonQuery( this.ConnectionString, @"UPDATE MessageTemplate SET OwnerUsername=?, Name=?, Subject=?, Text=?, EditedOn=? WHERE ID=?", toSave.OwnerUsername, toSave.Name, toSave.Subject, toSave.Text, toSave.EditedOn.Ticks, toSave.ID );
				return toSave.ID;
			}

			// CreatedOn is set only on insert. The caller's object is changed in place, but its ID
			// is not; only the return value carries the new ID.
			toSave.CreatedOn = DateTime.Now;
			// The insert and last_insert_rowid() go through one scalar call, so the rowid read is
			// the one this insert produced on the same connection.
			int newId = Convert.ToInt32( SQLiteHelper.ExecuteScalar( this.ConnectionString, @"INSERT INTO MessageTemplate (OwnerUsername, Name, Subject, Text, EditedOn, CreatedOn) VALUES (?,?,?,?,?,?); SELECT last_insert_rowid();", toSave.OwnerUsername, toSave.Name, toSave.Subject, toSave.Text, toSave.EditedOn.Ticks, toSave.CreatedOn.Ticks ) );
			return newId;
		}

		/// <summary>
		/// Deletes the templates from the repository
		/// </summary>
		/// <param name="idsToDelete"></param>
		public void BulkDelete( List<int> idsToDelete )
		{
			// All deletes share one connection, one prepared command and one transaction. Either
			// every ID is removed or, if one fails, the transaction is disposed uncommitted and
			// none is. An empty list commits nothing.
			using( SQLiteConnection conn = new SQLiteConnection( ConnectionString ) )
			using( SQLiteCommand command = new SQLiteCommand( "DELETE FROM MessageTemplate WHERE ID=?", conn ) )
			{
				SQLiteParameter idParam = command.CreateParameter();
				command.Parameters.Add( idParam );

				conn.Open();
				using( SQLiteTransaction trans = conn.BeginTransaction() )
				{
					foreach( int id in idsToDelete )
					{
						// Only the parameter value changes between runs; the command text is
						// parsed once. IDs with no matching row delete nothing and raise no error.
						idParam.Value = id;
						command.ExecuteNonQuery();
					}

					trans.Commit();
				}
			}
		}

		/// <summary>
		/// The default reader method
		/// </summary>
		/// <param name="reader">the reader to process</param>
		/// <returns>A list of message templates</returns>
		protected override IEnumerable<MessageTemplate> DefaultReaderMethod( IDataReader reader )
		{
			// Null Name, Subject and Text columns come back as empty strings; OwnerUsername has no
			// such default.
			return this.ProcessReader<MessageTemplate>( reader, r => new MessageTemplate
			{
				ID = r.ReadInt32( "ID" ),
				OwnerUsername = r.ReadString( "OwnerUsername" ),
				CreatedOn = r.ReadDateTimeAsTicks( "CreatedOn" ),
				EditedOn = r.ReadDateTimeAsTicks( "EditedOn" ),
				Name = r.ReadString( "Name", string.Empty ),
				Subject = r.ReadString( "Subject", string.Empty ),
				Text = r.ReadString( "Text", string.Empty )
			} );
		}

		/// <summary>
		/// The default reader method (first or default)
		/// </summary>
		/// <param name="reader">the reader to process</param>
		/// <returns>A single message template</returns>
		protected override MessageTemplate DefaultReaderMethodFirstOrDefault( IDataReader reader )
		{
			return this.ProcessReaderFirstOrDefault<MessageTemplate>( reader, r => new MessageTemplate
			{
				ID = r.ReadInt32( "ID" ),
				OwnerUsername = r.ReadString( "OwnerUsername" ),
				CreatedOn = r.ReadDateTimeAsTicks( "CreatedOn" ),
				EditedOn = r.ReadDateTimeAsTicks( "EditedOn" ),
				Name = r.ReadString( "Name", string.Empty ),
				Subject = r.ReadString( "Subject", string.Empty ),
				Text = r.ReadString( "Text", string.Empty )
			} );
		}

		/// <summary>
		/// Gets all templates for a given user
		/// </summary>
		/// <param name="username">the user to get templates for</param>
		/// <returns>a list of message templates</returns>
		public List<MessageTemplate> GetAllForUser( string username )
		{
			// '=' with NOCASE is used, so the match ignores ASCII case as user names do, and '%' or
			// '_' in the username are matched literally.
			IDataReader reader = SQLiteHelper.ExecuteReader( this.ConnectionString, "SELECT * FROM MessageTemplate WHERE OwnerUsername = ? COLLATE NOCASE ORDER BY Name", username );
			return this.DefaultReaderMethod( reader ).ToList();
		}

		/// <summary>
		/// Gets all templates
		/// </summary>
		/// <returns>a list of message templates</returns>
		public List<MessageTemplate> GetAll()
		{
			IDataReader reader = SQLiteHelper.ExecuteReader( this.ConnectionString, "SELECT * FROM MessageTemplate" );
			return this.DefaultReaderMethod( reader ).ToList();
		}
		/// <summary>
		/// Deletes the template with the template's ID
		/// </summary>
		public override void Delete( MessageTemplate toDelete )
		{
			SQLiteHelper.ExecuteNonQuery( this.ConnectionString, "DELETE FROM MessageTemplate WHERE ID=?", toDelete.ID );
		}
	}
}
