/*
 * Stores bounce log entries, each a subscriber ID and a bounce time, in the BounceLog table of a
 * SQLite database for a mailing-list domain. Save inserts when the ID is 0 and updates otherwise.
 * Reads go through the base class helpers and the two reader methods here, which map rows back to
 * entries.
 */
namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using EvbeDex.MailStore.Data.SQLite;

    using global::ZallaLio.Config.MailingLists;

    /// <summary>
    /// Provides a repository for managing <see cref="BounceLogEntry"/> records and storing them in a SQLite data
    /// store/database.
    /// </summary>
    public class BounceLogRepository : MailingListRepositoryBase<BounceLogEntry>
    {
        /// <summary>
        /// The domain path goes to the base class, which supplies the ConnectionString used by
        /// every query here.
        /// </summary>
        public BounceLogRepository(string domainPath) : base(domainPath)
        {
        }

        /// <summary>
        /// The base class uses this table name for its queries.
        /// </summary>
        protected override string TableName => "BounceLog";

        public override int Save(BounceLogEntry toSave)
        {
            // An ID of 0 means the entry has never been saved, so it is inserted. Any other ID
            // updates the matching row.
            if (toSave.ID == 0)
            {// insert
                // The SELECT runs in the same batch as the INSERT, so last_insert_rowid returns
                // the ID of the row just added.
                const string InsertSql = "INSERT INTO BounceLog (SubscriberID, BounceTime) VALUES (?,?);" + "SELECT last_insert_rowid();";

                // The time is stored as DateTime.Ticks, a count of 100-nanosecond intervals, so
                // the DateTimeKind is not stored.
                object[] paramValues = { toSave.SubscriberID, toSave.BounceTime.Ticks };

                // The row ID comes back as a scalar and is narrowed to int, which becomes the
                // entry's new ID.
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(ConnectionString, InsertSql, paramValues));
            }

            // The update returns the existing ID without checking how many rows it changed, so an
            // ID with no row still returns itself.
            SQLiteHelper.ExecuteNonQuery(
                ConnectionString,
                "UPDATE BounceLog SET SubscriberID = ?, BounceTime=? WHERE ID = ?",
                new object[] { toSave.SubscriberID, toSave.BounceTime.Ticks, toSave.ID });

            return toSave.ID;
        }

        public override void Delete(BounceLogEntry toDelete)
        {
            // Bounce log entries cannot be deleted one at a time through this repository; the call
            // always throws.
            throw new NotSupportedException();
        }

        public IList<BounceLogEntry> GetBounceLogEntriesForSubscriber(int subscriberId)
        {
            IDataReader reader = SQLiteHelper.ExecuteReader(ConnectionString, "SELECT * FROM BounceLog WHERE SubscriberID = ?", new object[] { subscriberId });

            // The reader is materialized into a list, so the returned list does not depend on the
            // reader staying open.
            return this.DefaultReaderMethod(reader).ToList();
        }

        protected override IEnumerable<BounceLogEntry> DefaultReaderMethod(IDataReader reader)
        {
            return this.ProcessReader(reader, r => {
                // Columns are read by name. A missing or null ID or SubscriberID becomes 0, and
                // BounceTime is rebuilt from the stored ticks.
                return new BounceLogEntry { BounceTime = r.ReadDateTimeAsTicks("BounceTime"), ID = r.ReadInt32("ID", 0), SubscriberID = r.ReadInt32("SubscriberID", 0) };
            }).ToList();
        }

        protected override BounceLogEntry DefaultReaderMethodFirstOrDefault(IDataReader reader)
        {
            // Builds an entry from the first row only, with the same column mapping as
            // DefaultReaderMethod.
            return this.ProcessReaderFirstOrDefault(reader, r => {
                return new BounceLogEntry { BounceTime = r.ReadDateTimeAsTicks("BounceTime"), ID = r.ReadInt32("ID", 0), SubscriberID = r.ReadInt32("SubscriberID", 0) };
            });
        }
    }
}
