/*
 * Stands in for SQL Server's client (System.Data.SqlClient.SqlDataReader): reads the rows a
 * stored procedure selected on MariaDB, column values by name (NULL as DBNull.Value). Closing
 * the reader ends the call, and the command's output and return values are then set.
 */
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A forward-only reader over the rows a command selected.
    /// </summary>
    public sealed class SqlDataReader
    {
        #region Fields

        private SqlCommand mCommand;
        private MySqlDataReader mReader;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of the named column in the current row.
        /// </summary>
        /// <param name="name">The name of the column.</param>
        public object this[string name]
        {
            get { return mReader[name]; }
        }

        #endregion

        #region Constructors

        internal SqlDataReader(SqlCommand command, MySqlDataReader reader)
        {
            mCommand = command;
            mReader = reader;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves to the next row.
        /// </summary>
        /// <returns>False when there are no more rows.</returns>
        public bool Read()
        {
            return mReader.Read();
        }

        /// <summary>
        /// Closes the reader, ending the call.
        /// </summary>
        public void Close()
        {
            if (!mReader.IsClosed)
            {
                mReader.Close();
                mCommand.TakeOutputValues();
            }
        }

        #endregion
    }
}
