using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace EvbeDex.MailStore.Data.SQLite
{
    /// <summary>
    /// The SQLiteHelper class is intended to encapsulate high performance, 
    /// scalable best practices for common SQLite uses.
    /// </summary>
    public sealed class SQLiteHelper
    {

        //Prevent instantiation
        private SQLiteHelper() {}

        /// <summary>
        /// Executes a non-query command against a SQLite connection
        /// </summary>
        /// <remarks>
        /// <para>
        /// Usage:
        /// <code>
        /// int result = SQLiteHelper.ExecuteNonQuery(connection, "PublishOrders", 24);
        /// </code>
        /// </para>
        /// </remarks>
        /// <param name="connection">A <see cref="IDbConnection"/> object indicating the connection</param>
        /// <param name="commandText">The SQL command</param>
        /// <param name="commandParameters">An array of parameter values used to execute the command</param>
        /// <returns>An int representing the number of rows affected by the command</returns>
        public static int ExecuteNonQuery(IDbConnection connection, string commandText, params object[] commandParameters)
        {
            //Create & open a SQLiteCommand object
            SQLiteCommand cmd = new SQLiteCommand();
            // Only a SQLiteConnection works here; any other IDbConnection makes the cast throw.
            cmd.Connection = (SQLiteConnection)connection;
            cmd.CommandText = commandText;

            //Set the command type
            cmd.CommandType = CommandType.Text;

            //Attach the command parameters
            if (commandParameters != null)
            {
                foreach (object parmObj in commandParameters)
                {
                    // Parameters are positional with empty names, so the SQL must use '?'
                    // placeholders in the same order as the values.
                    cmd.Parameters.Add(new SQLiteParameter(String.Empty, parmObj));
                }
            }

            //Execute the command & return the results
            int retval = cmd.ExecuteNonQuery();

            // Detach the SQLiteParameters from the command object, so they can be used again.
            cmd.Parameters.Clear();
            return retval;
        }

        /// <summary>
        /// Execute a SQLiteCommand (that returns no resultset) against a SQLite database
        /// </summary>
        /// <remarks>
        /// <para> 
        /// Usage:
        /// <code>int result = SQLiteHelper.ExecuteNonQuery(connectionString, "PublishOrders", 24);</code>
        /// </para>
        /// </remarks>
        /// <param name="connectionString">A valid connection string for a SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <param name="parms">An array of parameter values used to execute the command</param>
        /// <returns>An int representing the number of rows affected by the command</returns>
        public static int ExecuteNonQuery(string connectionString, string commandText, params object[] parms)
        {
            //Create & open a SQLiteConnection, and dispose of it after we are done.
            using (SQLiteConnection cn = new SQLiteConnection(connectionString))
            {
                // The connection is opened here and disposed on return, so each call pays for its
                // own open and close.
                cn.Open();

                //Call the overload which takes an actual SQLiteConnection instead of a string
                return ExecuteNonQuery(cn, commandText, parms);
            }
        }

        /// <summary>
        /// Execute a SQLiteCommand (that returns a resultset) against the database specified in 
        /// the connection string. 
        /// </summary>
        /// <param name="connectionString">A valid connection string for a SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <returns>A DataRow containing the results</returns>
        public static System.Data.DataRow ExecuteDataRow(string connectionString, string commandText, params System.Data.IDataParameter[] parms)
        {
            System.Data.DataSet ds = ExecuteDataset(connectionString, commandText, parms);

            // Returns null for a missing dataset, no tables or no rows, so callers cannot tell an
            // empty result from a missing table.
            if (ds == null)
                return null;
            if (ds.Tables.Count == 0)
                return null;
            if (ds.Tables[0].Rows.Count == 0)
                return null;

            return ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// Execute a SQLiteCommand (that returns a resultset and takes no parameters) against the database specified in 
        /// the connection string. 
        /// <remarks>
        /// <para>
        /// Usage:
        /// <code>DataSet userDs = SQLiteHelper.ExecuteDataset(connectionString, "PublishOrders");</code>
        /// </para>
        /// </remarks>
        /// </summary>
        /// <param name="connectionString">A valid connection string for a SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <returns>A DataSet containing the results</returns>
        public static DataSet ExecuteDataset(String connectionString, String commandText)
        {
            //Pass through the call to the overload using a null value for the commandParameters
            return ExecuteDataset(connectionString, commandText, (IDataParameter[])null);
        }

        /// <summary>
        /// Execute a SQLiteCommand (that returns a resultset) against the database specified in 
        /// the connection string using the provided parameters. 
        /// </summary>
        /// <remarks>
        /// <para>
        /// Usage:
        /// <code>DataSet userDs = SQLiteHelper.ExecuteDataset(connectionString, "PublishOrders", new SQLiteParameter("@prodid", 24));</code>
        /// </para>
        /// </remarks>
        /// <param name="connectionString">A valid connection string for a SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <param name="commandParameters">An array of SQLiteParamters used to execute the command</param>
        /// <returns>A DataSet containing the results</returns>
        public static System.Data.DataSet ExecuteDataset(String connectionString, String commandText, params IDataParameter[] commandParameters)
        {
            //Create & open a SQLiteConnection
            using (SQLiteConnection cn = new SQLiteConnection(connectionString))
            {
                // The dataset is fully filled before the connection is disposed, so the returned
                // data stays usable after the call.
                cn.Open();

                //Call the overload that takes a connection in place of the connection string
                return ExecuteDataset(cn, commandText, commandParameters);
            }
        }

        /// <summary>
        /// Execute a SQLiteCommand (that returns a resultset and takes no parameters) against the 
        /// specified SQLiteConnection.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Usage:
        /// <code>DataSet userDs = SQLiteHelper.ExecuteDataset(connection, "PublishOrders");</code>
        /// </para>
        /// </remarks>
        /// <param name="connection">A valid SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <returns>A DataSet containing the results</returns>
        public static DataSet ExecuteDataset(IDbConnection connection, String commandText)
        {
            //Pass through the call to the overload using a null value for the commandParameters
            return ExecuteDataset(connection, commandText, (IDataParameter[])null);
        }


		/// <summary>
        /// Execute a SQLiteCommand against the specified SQLiteConnection using the provided parameters.
        /// </summary>
        /// <param name="connection">A valid SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <param name="commandParameters">An array of SQLiteParamters used to execute the command</param>
        /// <returns>A DataSet containing the results</returns>
        public static DataSet ExecuteDataset(IDbConnection connection, String commandText, params IDataParameter[] commandParameters)
        {
            //Create a command and prepare it for execution
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = (SQLiteConnection)connection;
            cmd.CommandText = commandText;

            //Set the command type
            cmd.CommandType = CommandType.Text;

            //Attach the command parameters
            if (commandParameters != null)
            {
                foreach (IDataParameter parmObj in commandParameters)
                {
                    // Each IDataParameter object is bound by its own name and value.
                    cmd.Parameters.Add(new SQLiteParameter(parmObj.ParameterName, parmObj.Value));
                }
            }

            //Create the DataAdapter & DataSet
            SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
            DataSet ds = new DataSet();

            // Fill the DataSet using default values for DataTable names, etc.
            da.Fill(ds);
            // A statement that returns no rows still gets its schema loaded, so callers can count
            // on Tables[0] existing.
            if (ds.Tables.Count == 0)
                da.FillSchema(ds, SchemaType.Source);

            // Detach the SQLiteParameters from the command object, so they can be used again.
            cmd.Parameters.Clear();

            // Return the dataset
            return ds;
        }

        /// <summary>
        /// A command builder derives the insert, update and delete commands from the select command.
        /// </summary>
        public static void UpdateDataSet(string connectionString, String commandText, DataSet ds, String tablename)
        {
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();

            SQLiteDataAdapter da = new SQLiteDataAdapter(commandText, conn);
            SQLiteCommandBuilder cb = new SQLiteCommandBuilder(da);
            da.Update(ds, tablename);

            // The connection stays open if Update throws, because Close is not in a finally block.
            conn.Close();
        }

        /// <summary>
        /// Create and prepare a SQLiteCommand, and call ExecuteReader with the appropriate CommandBehavior.
        /// </summary>
        /// <remarks>
        /// If we created and opened the connection, we want the connection to be closed when the DataReader is closed.
        /// 
        /// If the caller provided the connection, we want to leave it to them to manage.
        /// </remarks>
        /// <param name="connection">A valid SQLiteConnection, on which to execute this command</param>
        /// <param name="transaction">A valid SQLiteTransaction, or 'null'</param>
        /// <param name="commandText">The SQL command</param>
        /// <param name="commandParameters">An array of parameter values used to execute the command</param>
        /// <param name="ExternalConn">True if the connection was created by the caller, False if we created it</param>
        /// <returns>SQLiteDataReader containing the results of the command</returns>
        public static IDataReader ExecuteReader(IDbConnection connection, SQLiteTransaction transaction, string commandText, object[] commandParameters, bool ExternalConn)
        {
            //Create a command and prepare it for execution
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = (SQLiteConnection)connection;
            cmd.Transaction = transaction;
            cmd.CommandText = commandText;

            //Set the command type
            cmd.CommandType = CommandType.Text;

            //Attach the command parameters
            if (commandParameters != null)
            {
                SQLiteParameter s;
                foreach (object parmObj in commandParameters)
                {
                    s = cmd.CreateParameter();
                    s.Value = parmObj;
                    cmd.Parameters.Add(s);
                }
            }

            //Create & execute the DataReader
            SQLiteDataReader dr;
            // With an internally created connection, CloseConnection ties the connection's
            // lifetime to the reader so closing the reader closes it.
            if (ExternalConn)
                dr = cmd.ExecuteReader();
            else
                dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            // Detach the SQLiteParameters from the command object, so they can be used again.
            cmd.Parameters.Clear();

            // The caller must close the returned reader; for the string overload that is the only
            // thing that closes the connection.
            return dr;
        }

        /// <summary>
        /// Create and execute a SQLiteCommand (that returns a resultset and takes no parameters) against the database specified in 
        /// the connection string. 
        /// </summary>
        /// <param name="connectionString">A valid connection string for a SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <returns>A SQLiteDataReader containing the results</returns>
        public static IDataReader ExecuteReader(String connectionString, String commandText)
        {
			//Pass through the call to the overload using a null value for the commandParameters
            return ExecuteReader(connectionString, commandText, (object[])null);
        }

        /// <summary>
        /// Create and execute a SQLiteCommand (that returns a resultset) against the database specified in 
        /// the connection string using the provided parameters. 
        /// </summary>
        /// <param name="connectionString">A valid connection string for a SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <returns>A SQLiteDataReader containing the results</returns>
        public static IDataReader ExecuteReader(String connectionString, String commandText, params object[] commandParameters)
        {
			//Create & open a SQLiteConnection
            SQLiteConnection cn = new SQLiteConnection(connectionString);
            // The connection is not disposed here on success because the reader returned below
            // owns it.
            cn.Open();

			try
			{
				//Call the overload that takes an internally owned connection in place of the connection string
				//We can indicate we created the connection since it is internally managed
				return ExecuteReader(cn, null, commandText, commandParameters, false);
			}
			catch
			{
				//If we fail to return the SQLiteDatReader, we need to close the connection ourselves
				cn.Close();
				// Closing on failure matters because no reader exists to close the connection once
				// the command throws.
				throw;
			}
		}

        /// <summary>
        /// Execute a SQLiteCommand (that returns a 1x1 resultset and takes no parameters) against the database specified in 
        /// the connection string. 
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int orderCount = Convert.ToInt32(SQLiteHelper.ExecuteScalar(connString, "PublishOrders"));
        /// </remarks>
        /// <param name="connectionString">A valid connection string for a SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <returns>An object that should be converted to the expected type using Convert.To{type}</returns>
        public static object ExecuteScalar(String connectionString, String commandText)
        {
            //Pass through the call to the overload using a null value for the commandParameters
            return ExecuteScalar(connectionString, commandText, (object[])null);
        }

        /// <summary>
        /// Execute a SQLiteCommand (that returns a 1x1 resultset) against the database specified in the connection string 
        /// using the provided parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int orders = Convert.ToInt32(SQLiteHelper.ExecuteScalar(connString, "PublishOrders", 24));
        /// </remarks>
        /// <param name="connectionString">A valid connection string for a SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <param name="commandParameters">An array of parameter values used to execute the command</param>
        /// <returns>An object that should be converted to the expected type using Convert.To{type}</returns>
        public static object ExecuteScalar(String connectionString, String commandText, params object[] commandParameters)
        {
			//Create & open a SQLiteConnection, and close and dispose of it after we are done
            using (SQLiteConnection cn = new SQLiteConnection(connectionString))
            {
                // The scalar is read fully before the connection closes, so the returned value
                // does not depend on it.
                cn.Open();

                //Call the overload that takes a connection in place of the connection string
                object retval = ExecuteScalar(cn, commandText, commandParameters);
                cn.Close();

                // Return the result
                return retval;
            }
		}

        /// <summary>
        /// Execute a SQLiteCommand (that returns a 1x1 resultset and takes no parameters) against the 
        /// specified SQLiteConnection.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int orderCount = Convert.ToInt32(SQLiteHelper.ExecuteScalar(connection, "PublishOrders"));
        /// </remarks>
        /// <param name="connection">A valid SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <returns>An object that should be converted to the expected type using Convert.To{type}</returns>
        public static object ExecuteScalar(IDbConnection connection, String commandText)
        {
            //Pass through the call to the overload using a null value for the commandParameters
            return ExecuteScalar(connection, commandText, (object[])null);
        }

        /// <summary>
        /// Execute a SQLiteCommand (that returns a 1x1 resultset) against the specified SQLiteConnection 
        /// using the provided parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int orders = Convert.ToInt32(SQLiteHelper.ExecuteScalar(connection, "PublishOrders", 24));
        /// </remarks>
        /// <param name="connection">A valid SQLiteConnection</param>
        /// <param name="commandText">The SQL command</param>
        /// <param name="commandParameters">An array of parameter values used to execute the command</param>
        /// <returns>An object that should be converted to the expected type using Convert.To{type}</returns>
        public static object ExecuteScalar(IDbConnection connection, String commandText, params object[] commandParameters)
        {
            //Create a command and prepare it for execution
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = (SQLiteConnection)connection;
            cmd.CommandText = commandText;

            //Set the command type
            cmd.CommandType = CommandType.Text;

            //Attach the command parameters
            if (commandParameters != null)
            {
                foreach (object parmObj in commandParameters)
                {
                    // Values bind in order to '?' placeholders, as in ExecuteNonQuery.
                    cmd.Parameters.Add(new SQLiteParameter(String.Empty, parmObj));
                }
            }
			
			//Execute the command & return the results
			object retval = cmd.ExecuteScalar();

            // Detach the SQLiteParameters from the command object, so they can be used again.
            cmd.Parameters.Clear();
            // Returns null when the query yields no rows, and DBNull when the first column is
            // null.
            return retval;
        }
    }
}
