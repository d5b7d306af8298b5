using System;
using System.Data;

namespace EvbeDex.MailStore.Data.SQLite
{
	/// <summary>
	/// Reads typed column values from SQLite rows by column name. A NULL column gives the type's
	/// default or the default passed in.
	/// </summary>
	public static class DataReaderExtensions
	{
		public static string ReadString(this IDataReader reader, string column)
		{
			return ReadString(reader, column, null);
		}

		public static string ReadString(this IDataReader reader, string column, string defaultValue)
		{
			object value = reader[column];
			return value == null || value is DBNull ? defaultValue : Convert.ToString(value);
		}

		public static int ReadInt32(this IDataReader reader, string column)
		{
			return ReadInt32(reader, column, 0);
		}

		public static int ReadInt32(this IDataReader reader, string column, int defaultValue)
		{
			object value = reader[column];
			return value == null || value is DBNull ? defaultValue : Convert.ToInt32(value);
		}

		/// <summary>
		/// Booleans are stored as integers; any non-zero value is true.
		/// </summary>
		public static bool ReadBool(this IDataReader reader, string column)
		{
			object value = reader[column];
			if (value == null || value is DBNull)
				return false;
			if (value is bool)
				return (bool)value;
			if (value is string)
			{
				bool parsed;
				if (bool.TryParse((string)value, out parsed))
					return parsed;
			}
			return Convert.ToInt64(value) != 0;
		}

		/// <summary>
		/// Dates are stored as DateTime.Ticks.
		/// </summary>
		public static DateTime ReadDateTimeAsTicks(this IDataReader reader, string column)
		{
			object value = reader[column];
			if (value == null || value is DBNull)
				return DateTime.MinValue;
			if (value is DateTime)
				return (DateTime)value;
			return new DateTime(Convert.ToInt64(value));
		}
	}
}
