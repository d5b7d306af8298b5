/*
 * Reads and writes the DBMetadata table of a mailing-list SQLite database. The table holds the
 * schema version. The class also counts the database's tables and maps rows to DBMetadata objects
 * for the base repository's readers. Deleting rows is not supported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZallaLio.Config.MailingLists;
using EvbeDex.MailStore.Data.SQLite;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
    public class DBMetadataRepository : MailingListRepositoryBase<DBMetadata>
    {
        public DBMetadataRepository(string domainPath) : base(domainPath)
        {
        }

        public long GetDatabaseVersion()
        {
            // Takes the Version of the first row the query returns and unboxes it as a long, the
            // type SQLite gives back for integer columns.
            long dbversion = (long)SQLiteHelper.ExecuteScalar(this.ConnectionString, "SELECT Version From DBMetadata");
            return dbversion;
        }

        protected override string TableName
        {
            get { return "DBMetadata"; }
        }

        public override int Save(DBMetadata toSave)
        {
            var sql = string.Empty;
            // ID 0 marks a row that is not yet stored. It is inserted, and last_insert_rowid()
            // returns the new row id as the result.
            if (toSave.ID == 0)
            {
                sql = "INSERT OR IGNORE INTO DBMetadata (Version) VALUES (?); SELECT last_insert_rowid();";
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(this.ConnectionString, sql, toSave.Version));
            }

            // The UPDATE has no WHERE clause, so it sets Version on every row. The ID passed in is
            // returned unchanged.
            sql = @"UPDATE DBMetadata SET Version = ?";
            SQLiteHelper.ExecuteNonQuery(this.ConnectionString, sql, toSave.Version);
            return toSave.ID;
        }

        public int GetTableCount()
        {
            // Counts the table entries in sqlite_master; 0 means the database file has no tables
            // yet.
            int number_of_tables = Convert.ToInt32(SQLiteHelper.ExecuteScalar(this.ConnectionString, "select count(*) from sqlite_master WHERE type='table'"));
            return number_of_tables;
        }

        public override void Delete(DBMetadata toDelete)
        {
            throw new NotSupportedException();
        }

        protected override IEnumerable<DBMetadata> DefaultReaderMethod(IDataReader reader)
        {
            // Maps the ID and Version columns as 32-bit values, while GetDatabaseVersion reads
            // Version as a long.
            return this.ProcessReader(reader, r => new DBMetadata()
                                                       {
                                                           ID = r.ReadInt32("ID"),
                                                           Version = r.ReadInt32("Version")
                                                       });
        }

        protected override DBMetadata DefaultReaderMethodFirstOrDefault(IDataReader reader)
        {
            return this.ProcessReaderFirstOrDefault(reader, r => new DBMetadata()
                                                                     {
                                                                         ID = r.ReadInt32("ID"),
                                                                         Version = r.ReadInt32("Version")
                                                                     });
        }
    }
}
