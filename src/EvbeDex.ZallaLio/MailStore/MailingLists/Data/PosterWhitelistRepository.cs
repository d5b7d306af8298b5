/*
 * Keeps per-list email address entries as rows of MailingListPosterWhitelist in the SQLite
 * database reached through the base class's ConnectionString. Save inserts or updates a single row
 * depending on whether its ID is still zero. The two reader methods map result rows to entries for
 * the base class and for GetMailListWhiteListedUsers. IsWhitelisted tests membership with an
 * escaped LIKE match, and the bulk methods reuse one command with positional parameters across
 * many rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using ZallaLio.Config.MailingLists;
using EvbeDex.MailStore.Data.SQLite;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
    /// <summary>
    /// MailingLists data object
    /// </summary>
    public class PosterWhitelistRepository
        : MailingListRepositoryBase<PosterWhitelistEntry>
    {
        // Constructs the data provider
        public PosterWhitelistRepository(string domainPath)
            : base(domainPath)
        {

        }

        #region Table's Name
        /// <summary>
        /// Table Name
        /// </summary>
        protected override string TableName
        {
            get { return "MailingListPosterWhitelist"; }
        }
        #endregion

        #region Save
        /// <summary>
        /// Saves the the specified poster list entry.
        /// </summary>
        /// <param name="toSave">The PosterWhitelistEntry to save.</param>
        /// <returns>The ID of the saved entry.</returns>
        public override int Save(PosterWhitelistEntry toSave)
        {
            // An ID of zero marks an entry not yet stored; the insert and last_insert_rowid run in
            // one call so the new row's ID is returned, while the passed entry's ID stays zero.
            if (toSave.ID == 0)
            {
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(ConnectionString,
                    @"INSERT INTO MailingListPosterWhiteList (MailingListID, EmailAddress) VALUES (?,?); 
                    SELECT last_insert_rowid();",
                    toSave.MailingListID,
                    toSave.EmailAddress
                    ));
            }

            // Existing rows are matched by ID and have both list ID and address overwritten; if no
            // row has that ID nothing changes, yet the ID is still returned.
            SQLiteHelper.ExecuteNonQuery(ConnectionString,
                @"UPDATE MailingListPosterWhiteList SET MailingListID=?, EmailAddress=? WHERE ID=?",
                toSave.MailingListID,
                toSave.EmailAddress,
                toSave.ID
                );

            return toSave.ID;
        }

        protected override IEnumerable<PosterWhitelistEntry> DefaultReaderMethod(IDataReader reader)
        {
            return ProcessReader(reader, r => new PosterWhitelistEntry
            {
                ID = r.ReadInt32("ID", 0),
                MailingListID = r.ReadInt32("MailingListID", 0),
                EmailAddress = r.ReadString("EmailAddress")
            });
        }

        protected override PosterWhitelistEntry DefaultReaderMethodFirstOrDefault(IDataReader reader)
        {
            return ProcessReaderFirstOrDefault(reader, r => new PosterWhitelistEntry
            {
                ID = r.ReadInt32("ID", 0),
                MailingListID = r.ReadInt32("MailingListID", 0),
                EmailAddress = r.ReadString("EmailAddress")
            });
        }
        #endregion

        #region IsWhitelisted
        /// <summary>
        /// Determines whether the specified email address is whitelisted. The address must be a complete email address.
        /// </summary>
        /// <param name="listID">The id of the mailing list to check.</param>
        /// <param name="address">The address to check.</param>
        /// <returns>True if the specified address is whitelisted; otherwise, false.</returns>
        public bool IsWhitelisted(int listID, string address)
        {
            // LIKE lets the address match regardless of ASCII letter case, and the escaping keeps
            // wildcards in the address literal; a null address yields a null pattern, which
            // matches no row, so the count is zero.
            int count = Convert.ToInt32(SQLiteHelper.ExecuteScalar(ConnectionString,
                @"SELECT count(*) FROM MailingListPosterWhitelist WHERE MailingListID=? AND EmailAddress like ? ESCAPE '\'",
                listID,
                EscapeLikePattern(address)));
            return count > 0;
        }

        private static string EscapeLikePattern(string value)
        {
            if (value == null)
            {
                return null;
            }

            // The backslash is doubled first so the escapes added for % and _ are not escaped
            // again; for example a_b%c becomes a\_b\%c, which LIKE then matches only as that exact
            // text.
            return value.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }
        #endregion

        #region GetMailListWhiteListedUsers
        public List<PosterWhitelistEntry> GetMailListWhiteListedUsers(int listId)
        {
            IDataReader reader = SQLiteHelper.ExecuteReader(
                ConnectionString,
                @"SELECT * FROM MailingListPosterWhitelist WHERE MailingListID = ?",
                listId);

            // ToList reads every row at once, so the result does not depend on the reader after
            // this returns.
            return DefaultReaderMethod(reader).ToList();
        }
        #endregion

        #region Whitelisted Bulk Deletion
        public void BulkDelete(int listId, List<int> idsToDelete)
        {
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();

                // All deletes run on one open connection without a transaction, so each row is
                // removed as soon as its statement executes.
                using (SQLiteCommand cmd = new SQLiteCommand(@"DELETE FROM MailingListPosterWhitelist WHERE ID=? AND MailingListID=?", conn))
                {
                    SQLiteParameter param = cmd.CreateParameter();
                    param.Value = listId;
                    SQLiteParameter innerParam = cmd.CreateParameter();
                    // Positional ? parameters bind in the order they are added, so the ID
                    // parameter must be added before the list ID parameter to match the WHERE
                    // clause.
                    cmd.Parameters.Add(innerParam);
                    cmd.Parameters.Add(param);

                    foreach (int id in idsToDelete)
                    {
                        innerParam.Value = id;

                        // An ID that belongs to another list matches no row here and is left
                        // untouched.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        public void BulkInsert(List<PosterWhitelistEntry> whitelist, bool clear)
        {
            if (clear)
            {
                // Clearing removes every row in the table for all lists, and it runs on its own
                // connection before the transaction below, so it is not undone if the inserts
                // fail.
                SQLiteHelper.ExecuteNonQuery(ConnectionString, "Delete From MailingListPosterWhitelist");
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = @"INSERT INTO MailingListPosterWhitelist (MailingListID, EmailAddress) VALUES (?,?);";

                    SQLiteParameter listId = cmd.CreateParameter();
                    SQLiteParameter emailAddy = cmd.CreateParameter();

                    cmd.Parameters.Add(listId);
                    cmd.Parameters.Add(emailAddy);

                    conn.Open();

                    // Inserts are committed together; if one throws, the transaction is disposed
                    // without Commit and every insert from this call is rolled back.
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        foreach (PosterWhitelistEntry entry in whitelist)
                        {
                            listId.Value = entry.MailingListID;
                            emailAddy.Value = entry.EmailAddress;
                            cmd.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }

                    conn.Close();
                }
            }
        }
        #endregion
        /// <summary>
        /// Deletes the entry from its list's poster whitelist
        /// </summary>
        public override void Delete(PosterWhitelistEntry toDelete)
        {
            // Both ID and list ID must match, so an entry whose MailingListID differs from the
            // stored row deletes nothing.
            SQLiteHelper.ExecuteNonQuery(this.ConnectionString, "DELETE FROM MailingListPosterWhitelist WHERE ID=? AND MailingListID=?", toDelete.ID, toDelete.MailingListID);
        }
    }
}
