/*
 * Runs stored procedures on a SQL Server database for the data managers of an application. One
 * provider holds one connection and one command: a caller sets CommandText to the procedure's
 * name, adds its parameters, executes it, reads the rows and the output and return values, and
 * then calls ResetQuery to make the provider ready for the next call. Without a persistent
 * connection, each call opens the connection and ResetQuery closes it again. Callers that share
 * a provider between threads lock on it for the whole call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Bespoke.Common.Data
{
    /// <summary>
    /// Calls stored procedures on a SQL Server database.
    /// </summary>
    public class SqlDataProvider
    {
        #region Constants

        // The name of the parameter that receives a stored procedure's return value.
        private const string ReturnValueParameterName = "@ReturnValue";

        #endregion

        #region Fields

        private SqlConnection mConnection;
        private SqlCommand mCommand;
        private SqlDataReader mDataReader;
        private bool mIsPersistentConnection;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the stored procedure to call.
        /// </summary>
        public string CommandText
        {
            get { return mCommand.CommandText; }
            set { mCommand.CommandText = value; }
        }

        /// <summary>
        /// Gets the reader over the rows of the last ExecuteQuery, or null when no query is open.
        /// </summary>
        public SqlDataReader DataReader
        {
            get { return mDataReader; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a provider for the database a connection string names. No connection is opened yet.
        /// </summary>
        /// <param name="connectionString">The SQL Server connection string.</param>
        public SqlDataProvider(string connectionString)
        {
            Assert.ParamIsNotNull("connectionString", connectionString);

            mConnection = new SqlConnection(connectionString);
            mCommand = new SqlCommand();
            mCommand.Connection = mConnection;
            mCommand.CommandType = CommandType.StoredProcedure;
        }

        #endregion

        #region Connection

        /// <summary>
        /// Opens the connection and keeps it open across calls until ClosePersistentConnection.
        /// </summary>
        public void OpenPersistentConnection()
        {
            OpenConnection();
            mIsPersistentConnection = true;
        }

        /// <summary>
        /// Closes the connection that OpenPersistentConnection opened.
        /// </summary>
        public void ClosePersistentConnection()
        {
            mIsPersistentConnection = false;
            EndQuery();
            mConnection.Close();
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Adds a parameter to the call. A null value is sent as NULL.
        /// </summary>
        /// <param name="name">The parameter's name, such as "@Key".</param>
        /// <param name="type">The parameter's SQL Server type.</param>
        /// <param name="direction">The parameter's direction.</param>
        /// <param name="value">The value to send.</param>
        /// <returns>The parameter added.</returns>
        public SqlParameter AddParameter(string name, SqlDbType type, ParameterDirection direction, object value)
        {
            return AddParameter(name, type, direction, 0, value);
        }

        /// <summary>
        /// Adds a parameter of a given size to the call. A null value is sent as NULL.
        /// </summary>
        /// <param name="name">The parameter's name, such as "@Key".</param>
        /// <param name="type">The parameter's SQL Server type.</param>
        /// <param name="direction">The parameter's direction.</param>
        /// <param name="size">The largest size of the value, in bytes or characters.</param>
        /// <param name="value">The value to send.</param>
        /// <returns>The parameter added.</returns>
        public SqlParameter AddParameter(string name, SqlDbType type, ParameterDirection direction, int size, object value)
        {
            Assert.ParamIsNotNull("name", name);

            SqlParameter parameter = new SqlParameter(name, type, size);
            parameter.Direction = direction;
            parameter.Value = (value ?? DBNull.Value);

            return mCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// Adds an output parameter; its Value holds what the procedure set once the call has ended.
        /// </summary>
        /// <param name="name">The parameter's name, such as "@CreationDate".</param>
        /// <param name="type">The parameter's SQL Server type.</param>
        /// <param name="size">The largest size of the value, in bytes or characters.</param>
        /// <returns>The parameter added.</returns>
        public SqlParameter AddOutputParameter(string name, SqlDbType type, int size)
        {
            Assert.ParamIsNotNull("name", name);

            SqlParameter parameter = new SqlParameter(name, type, size);
            parameter.Direction = ParameterDirection.Output;

            return mCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// Adds the parameter for the procedure's integer return value; its Value holds the return
        /// value once the call has ended (after ExecuteNonQuery, or after EndQuery for a query).
        /// </summary>
        /// <returns>The parameter added.</returns>
        public SqlParameter AddReturnValueParameter()
        {
            SqlParameter parameter = new SqlParameter(ReturnValueParameterName, SqlDbType.Int, 4);
            parameter.Direction = ParameterDirection.ReturnValue;

            return mCommand.Parameters.Add(parameter);
        }

        #endregion

        #region Execution

        /// <summary>
        /// Calls the procedure for its output and return values.
        /// </summary>
        /// <returns>The number of rows the call changed.</returns>
        public int ExecuteNonQuery()
        {
            OpenConnection();

            return mCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Calls the procedure for the rows it selects; read them through DataReader and ReadValue.
        /// </summary>
        public void ExecuteQuery()
        {
            EndQuery();
            OpenConnection();

            mDataReader = mCommand.ExecuteReader();
        }

        /// <summary>
        /// Reads a column of the current row. NULL reads as the type's default value; other values
        /// are converted to the type asked for (a tinyint reads as an int or a bool).
        /// </summary>
        /// <typeparam name="T">The type to read the value as.</typeparam>
        /// <param name="columnName">The name of the column.</param>
        /// <returns>The value.</returns>
        public T ReadValue<T>(string columnName)
        {
            Assert.ParamIsNotNull("columnName", columnName);
            Assert.IsTrue("DataReader open", mDataReader != null);

            return ConvertValue<T>(mDataReader[columnName]);
        }

        /// <summary>
        /// Closes the reader of the last query, ending the call; its return and output values are then set.
        /// </summary>
        public void EndQuery()
        {
            if (mDataReader != null)
            {
                mDataReader.Close();
                mDataReader = null;
            }
        }

        /// <summary>
        /// Ends the last call, removes its parameters, and closes the connection unless it is persistent.
        /// </summary>
        public void ResetQuery()
        {
            EndQuery();

            mCommand.Parameters.Clear();
            mCommand.CommandText = null;

            if (!mIsPersistentConnection)
            {
                mConnection.Close();
            }
        }

        private static T ConvertValue<T>(object value)
        {
            if (value == null || value is DBNull)
            {
                return default(T);
            }

            if (value is T)
            {
                return (T)value;
            }

            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        private void OpenConnection()
        {
            if (mConnection.State != ConnectionState.Open)
            {
                mConnection.Open();
            }
        }

        #endregion
    }
}
