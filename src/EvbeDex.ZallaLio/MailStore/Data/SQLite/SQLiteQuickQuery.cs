/*
 * Builds SQLite SELECT statements by chaining calls that append text to the clauses of a
 * SQLiteSelectQueryBuilder; a static Select starts the chain and ToString returns the built query.
 */
using System.Linq;
using EvbeDex.Common.SQLite;
using System.Data.SQLite;

namespace EvbeDex.ZallaLio.MailStore.Data.SQLite
{
    public class SQLiteQuickQuery
    {
        SQLiteSelectQueryBuilder builder = new SQLiteSelectQueryBuilder();
        
        public static SQLiteQuickQuery Select()
        {
            return new SQLiteQuickQuery();
        }

        public static SQLiteQuickQuery Select(string fields)
        {
            SQLiteQuickQuery q = new SQLiteQuickQuery();
            q.builder.SelectClause.Append(fields);
            return q;
        }

        public SQLiteQuickQuery From(string tableName)
        {
            builder.FromClause.AppendFormat("{0} ", tableName);
            return this;
        }

        public SQLiteQuickQuery Skip(int howMany)
        {
            // Skip and Take set the builder's Offset and Limit, so a later call replaces the
            // earlier value.
            builder.Offset = howMany;
            return this;
        }

        public SQLiteQuickQuery Take(int howMany)
        {
            builder.Limit = howMany;
            return this;
        }

        public SQLiteQuickQuery Column(string columnName)
        {
            // Column text is appended to the SELECT clause.
            builder.SelectClause.AppendFormat("{0} ", columnName);
            return this;
        }

        /// <summary>
        /// With no value the column is compared with the "?" placeholder, so Where("name") adds
        /// "name = ?" to the WHERE clause.
        /// </summary>
        public SQLiteQuickQuery Where(string columnName)
        {
            return Where(columnName, "?");
        }

        public SQLiteQuickQuery Where(string columnName, string value)
        {
            return Where(columnName, value, false);
        }

        public SQLiteQuickQuery Where(string columnName, string value, bool like)
        {
            // Column and value are inserted as given, so Where("name", "'a%'", true) adds "name
            // like 'a%'"; no separator is added before or after.
            builder.WhereClause.AppendFormat("{0} {1} {2}", columnName, like ? "like" : "=", value);
            return this;
        }

        public SQLiteQuickQuery And(string columnName)
        {
            return And(columnName, "?");
        }

        public SQLiteQuickQuery And(string columnName, string value)
        {
            // Each And adds "AND col = value " with a trailing space.
            builder.WhereClause.AppendFormat("AND {0} = {1} ", columnName, value);
            return this;
        }

        public SQLiteQuickQuery OrderBy(string orderBy)
        {
            builder.OrderByClause.Append(orderBy);
            return this;
        }

        /// <summary>
        /// Appends count(*) after any columns already selected.
        /// </summary>
        public SQLiteQuickQuery Count()
        {
            builder.SelectClause.Append("count(*) ");

            return this;
        }

        public override string ToString()
        {
            return builder.BuildQuery();
        }
    }
}
