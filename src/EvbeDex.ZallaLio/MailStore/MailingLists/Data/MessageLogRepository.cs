using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using ZallaLio.Config.MailingLists;
using EvbeDex.MailStore.Data.SQLite;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
	/// <summary>
	/// Performs actions against the message log table that records when messages were sent out for a mailing list
	/// </summary>
	public class MessageLogRepository : MailingListRepositoryBase<MessageLog>
	{
		/// <summary>
		/// Sets the domain path that the repository will work off of
		/// </summary>
		/// <param name="domainPath">Domain path of the domain to work off of</param>
		public MessageLogRepository(string domainPath) : base(domainPath)
		{
		}

		/// <summary>
		/// Get the table name used by the repository in queries
		/// </summary>
		protected override string TableName
		{
			get { return "MessageLog"; }
		}

		/// <summary>
		/// Default reader method to create the object
		/// </summary>
		/// <param name="reader">Reader to convert to object</param>
		/// <returns>Returns enumerable that contains the objects from the reader</returns>
		protected override IEnumerable<MessageLog> DefaultReaderMethod(System.Data.IDataReader reader)
		{
			return ProcessReader(reader,
			                     r => new MessageLog
			                          {
			                          	ID = r.ReadInt32("ID"),
			                          	MailingListID = r.ReadInt32("MailingListID"),
																	MessageUID = System.Convert.ToUInt32(r["MessageUID"]),
			                          	SentAt = r.ReadDateTimeAsTicks("SentAt"),
			                          	SubscriberID = r.ReadInt32("SubscriberID"),
			                          });
		}

		/// <summary>
		/// Default reader method used to create the object
		/// </summary>
		/// <param name="reader">Reader reference</param>
		/// <returns>Returns single object instance, or null if no objects in reader</returns>
		protected override MessageLog DefaultReaderMethodFirstOrDefault(System.Data.IDataReader reader)
		{
			return ProcessReaderFirstOrDefault(reader,
																				 r => new MessageLog
																							{
																								ID = r.ReadInt32("ID"),
																								MailingListID = r.ReadInt32("MailingListID"),
																								MessageUID = System.Convert.ToUInt32(r["MessageUID"]),
																								SentAt = r.ReadDateTimeAsTicks("SentAt"),
																								SubscriberID = r.ReadInt32("SubscriberID"),
																							});
		}

		/// <summary>
		/// Bulk insert of log entries
		/// </summary>
		/// <param name="toInsert">List of entries to insert</param>
		public void BulkInsert(List<MessageLog> toInsert)
		{
			using (var conn = new SQLiteConnection(ConnectionString))
			{
				const string sql = "INSERT INTO MessageLog (MailingListID, SubscriberID, MessageUID, SentAt) " +
				                   "VALUES (?,?,?,?)";
				using (var cmd = new SQLiteCommand(sql, conn))
				{
					var param1 = cmd.CreateParameter();
					var param2 = cmd.CreateParameter();
					var param3 = cmd.CreateParameter();
					var param4 = cmd.CreateParameter();
					cmd.Parameters.Add(param1);
					cmd.Parameters.Add(param2);
					cmd.Parameters.Add(param3);
					cmd.Parameters.Add(param4);
					conn.Open();
					using (var trans = conn.BeginTransaction())
					{
						foreach (var messageLog in toInsert)
						{
							param1.Value = messageLog.MailingListID;
							param2.Value = messageLog.SubscriberID;
							param3.Value = messageLog.MessageUID;
							param4.Value = messageLog.SentAt.Ticks;
							cmd.ExecuteNonQuery();
						}
						trans.Commit();
					}
				}
			}
		}

		/// <summary>
		/// Gets all the log entries for the specified subscriber ID
		/// </summary>
		/// <param name="subscriberId">ID of the subscriber to get log entries for</param>
		/// <returns>Returns the log entries</returns>
		public List<MessageLog> GetAllLogEntriesForSubscriber(int subscriberId)
		{
			var reader = SQLiteHelper.ExecuteReader(ConnectionString, "SELECT * FROM MessageLog WHERE SubscriberID = ?", subscriberId);
			return DefaultReaderMethod(reader).ToList();
		}
		/// <summary>
		/// Saves a log entry: an ID of 0 inserts, any other ID updates that row
		/// </summary>
		public override int Save(MessageLog toSave)
		{
			if (toSave.ID == 0)
				return System.Convert.ToInt32(SQLiteHelper.ExecuteScalar(ConnectionString, "INSERT INTO MessageLog (MailingListID, SubscriberID, MessageUID, SentAt) VALUES (?,?,?,?); SELECT last_insert_rowid();", toSave.MailingListID, toSave.SubscriberID, toSave.MessageUID, toSave.SentAt.Ticks));
			SQLiteHelper.ExecuteNonQuery(ConnectionString, "UPDATE MessageLog SET MailingListID=?, SubscriberID=?, MessageUID=?, SentAt=? WHERE ID=?", toSave.MailingListID, toSave.SubscriberID, toSave.MessageUID, toSave.SentAt.Ticks, toSave.ID);
			return toSave.ID;
		}

		/// <summary>
		/// Deletes the log entry with the entry's ID
		/// </summary>
		public override void Delete(MessageLog toDelete)
		{
			SQLiteHelper.ExecuteNonQuery(ConnectionString, "DELETE FROM MessageLog WHERE ID=?", toDelete.ID);
		}
	}
}
