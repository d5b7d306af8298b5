/*
 * Reads and writes subscriber field definitions in the FieldDefinition table of a SQLite database
 * reached through the base class's ConnectionString. Rows map to SubscriberFieldDefinition
 * objects, with CreatedOn and EditedOn stored as tick counts. Save inserts when ID is 0 and
 * updates otherwise, and the delete methods remove rows by ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using ZallaLio.Config.MailingLists;
using EvbeDex.MailStore.Data.SQLite;
using EvbeDex.ZallaLio.MailStore.Data.SQLite;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
    public class SubscriberFieldDefinitionRepository : MailingListRepositoryBase<SubscriberFieldDefinition>
    {
        public SubscriberFieldDefinitionRepository(string domainPath) : base(domainPath)
        {
        }

        public List<SubscriberFieldDefinition> GetFieldsForDomain()
        {
            IDataReader reader = SQLiteHelper.ExecuteReader(ConnectionString, "SELECT * FROM FieldDefinition");
            return DefaultReaderMethod(reader).ToList();
        }

        protected override IEnumerable<SubscriberFieldDefinition> DefaultReaderMethod(IDataReader reader)
        {
            return ProcessReader(reader, r => new SubscriberFieldDefinition()
            {
                CreatedOn = reader.ReadDateTimeAsTicks("CreatedOn"),
                EditedOn = reader.ReadDateTimeAsTicks("EditedOn"),
                Name = (string)r["Name"],
                ID = Convert.ToInt32(r["ID"]),
                DefaultValue = reader.ReadString("DefaultValue")
            });
        }

        protected override SubscriberFieldDefinition DefaultReaderMethodFirstOrDefault(IDataReader reader)
        {
            return ProcessReaderFirstOrDefault(reader, r => new SubscriberFieldDefinition()
            {
                CreatedOn = reader.ReadDateTimeAsTicks("CreatedOn"),
                EditedOn = reader.ReadDateTimeAsTicks("EditedOn"),
                Name = (string)r["Name"],
                ID = Convert.ToInt32(r["ID"]),
                DefaultValue = reader.ReadString("DefaultValue")
            });
        }

        protected override string TableName
        {
            get { return "FieldDefinition"; }
        }

        public override int Save(SubscriberFieldDefinition toSave)
        {
            string sqlQuery = string.Empty;

            // ID 0 marks a new row. An insert sets both timestamps to now; an update refreshes
            // only EditedOn and writes back whatever CreatedOn the object carries, so a caller
            // must keep the value it read.
            if (toSave.ID == 0)
            {
                sqlQuery = "INSERT INTO FieldDefinition (Name, CreatedOn, EditedOn, DefaultValue) VALUES (?,?,?,?); SELECT last_insert_rowid();";
                toSave.CreatedOn = DateTime.UtcNow;
                toSave.EditedOn = DateTime.UtcNow;
            }
            else
            {
                sqlQuery = "UPDATE FieldDefinition SET Name=?, CreatedOn=?, EditedOn=?, DefaultValue=? WHERE ID=?";
                toSave.EditedOn = DateTime.UtcNow;
            }

            // Name uniqueness is checked only before an insert: a count above 0 throws
            // NameInUseException and nothing is written.
            if (toSave.ID == 0)
            {
                string nameQuery = SQLiteQuickQuery.Select().From("FieldDefinition").Where("Name", "?", true).Count().ToString();
                // SQLite returns COUNT as a 64-bit integer, hence the cast to long.
                long count = (long)SQLiteHelper.ExecuteScalar(ConnectionString, nameQuery, toSave.Name);

                if (count > 0)
                {
                    throw new NameInUseException();
                }

                if (toSave.DefaultValue == null) toSave.DefaultValue = string.Empty;
                // The INSERT and last_insert_rowid run as one command, so the scalar is the new
                // row's ID. toSave.ID itself stays 0, and callers get the new ID only from this
                // return value.
                return Convert.ToInt32(SQLiteHelper.ExecuteScalar(ConnectionString, sqlQuery, toSave.Name, toSave.CreatedOn.Ticks, toSave.EditedOn.Ticks, toSave.DefaultValue));
            }
            else
            {
                SQLiteHelper.ExecuteNonQuery(ConnectionString, sqlQuery, toSave.Name, toSave.CreatedOn.Ticks, toSave.EditedOn.Ticks, toSave.DefaultValue, toSave.ID);
            }

            return toSave.ID;
        }

        public void DeleteFieldsForDomain(List<int> toDelete)
        {
            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                // All deletes share one transaction: if any of them throws, Commit is not reached
                // and disposing the transaction rolls back the earlier ones. An empty list commits
                // an empty transaction.
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    foreach (int i in toDelete)
                    {
                        SQLiteHelper.ExecuteNonQuery(conn, "DELETE FROM FieldDefinition WHERE ID=?", i);
                    }
                    tran.Commit();
                }
                conn.Close();
            }
        }

        public override void Delete(SubscriberFieldDefinition toDelete)
        {
            // Deleting an ID that has no row changes nothing.
            SQLiteHelper.ExecuteNonQuery(ConnectionString, "DELETE FROM FieldDefinition WHERE ID=?", toDelete.ID);
        }
    }
}
