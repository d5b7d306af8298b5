using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using EvbeDex.MailStore.Data.SQLite;

namespace EvbeDex.ZallaLio.MailStore.MailingLists.Data
{
    /// <summary>
    /// Contains many default methods for SQLite repository objects.
    /// </summary>
    /// <typeparam name="T">The model type for the object to be manipulated in the database.</typeparam>
    public abstract class MailingListRepositoryBase<T>
    {
        /// <summary>
        /// Every repository for a domain opens this one file under the domain's directory, so all
        /// mailing lists of a domain share a single database.
        /// </summary>
        public const string MailingListDBFileName = "mailinglist.db";
        protected readonly string domainPath;
        protected MailingListDatabaseUpgrader databaseManager;

        protected MailingListRepositoryBase(string domainPath)
        {
            this.domainPath = domainPath;
        }

        /// <summary>
        /// Load the specified entity by ID.
        /// </summary>
        /// <param name="id">The ID of the entity to be loaded.</param>
        /// <returns>The fully loaded object that matches the supplied Id.</returns>
        public T Load(Int64 id)
        {
            string sql = "SELECT * FROM " + TableName + " WHERE ID=?";
            IDataReader idr = SQLiteHelper.ExecuteReader(ConnectionString, sql, id);
            return DefaultReaderMethodFirstOrDefault(idr);
        }

        /// <summary>
        /// Saves the entity to the database.
        /// </summary>
        /// <param name="toSave">The entity to be saved.</param>
        public abstract Int32 Save(T toSave);

        /// <summary>
        /// Deletes the entity from the database.
        /// </summary>
        /// <param name="toDelete">The entity to be deleted.</param>
        public abstract void Delete(T toDelete);

        protected abstract IEnumerable<T> DefaultReaderMethod(IDataReader reader);

        protected abstract T DefaultReaderMethodFirstOrDefault(IDataReader reader);

        protected abstract string TableName { get; }

        /// <summary>
        /// This is a lazy iterator. The reader is closed only when enumeration finishes or the
        /// enumerator is disposed, so callers must enumerate fully or dispose, as the ToList in
        /// GetSystemMessagesForMailingList does.
        /// </summary>
        protected IEnumerable<O> ProcessReader<O>(IDataReader reader, Func<IDataReader, O> readMethod)
        {
            try
            {
                while (reader.Read())
                    yield return readMethod(reader);
            }
            finally
            {
                reader.Close();
                reader.Dispose();
            }
        }

        /// <summary>
        /// Only the first row is read. The reader is closed whether or not a row exists, and null
        /// is returned when the query yields no rows.
        /// </summary>
        protected O ProcessReaderFirstOrDefault<O>(IDataReader reader, Func<IDataReader, O> readMethod) where O : class 
        {
            try
            {
                return reader.Read() ? readMethod(reader) : null;
            }
            finally
            {
                reader.Close();
                reader.Dispose();
            }
        }

        /// <summary>
        /// This is a method to process an IDataReader into a T entity without checking nulls on every element.
        /// </summary>
        /// <param name="reader">Reader returned on select.</param>
        /// <returns>Any entities found within context filters.</returns>
        protected void ProcessReader(IDataReader reader, IList<T> list, Func<IDataReader, T> rowConverter)
        {
            while (reader.Read())
                list.Add(rowConverter(reader));

            reader.Close();
            reader.Dispose();
        }

        protected string ConnectionString
        {
            get
            {
                // Ticks matches how EditedOn is written, as DateTime.Ticks, and read back with
                // ReadDateTimeAsTicks.
                var sb = new SQLiteConnectionStringBuilder
                {
                    DataSource = Path.Combine(domainPath, MailingListDBFileName),
                    DateTimeFormat = SQLiteDateFormats.Ticks,
                    Version = 3
                };
                return sb.ToString();
            }
        }
    }
}
