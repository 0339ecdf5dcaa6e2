/*
 * Stands in for SQL Server's client (System.Data.SqlClient.SqlCommand): runs a stored procedure
 * (or statement) on MariaDB through MySqlConnector. Each parameter goes to MariaDB under its own
 * name; a ReturnValue parameter is an OUT parameter of the procedure. Values MariaDB hands back
 * are set on the parameters when the call ends: at once for ExecuteNonQuery, and when the reader
 * is closed for ExecuteReader, as SQL Server's client does.
 */
using System.Collections.Generic;
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A stored procedure call or statement run on a connection.
    /// </summary>
    public sealed class SqlCommand
    {
        #region Fields

        private string mCommandText;
        private CommandType mCommandType = CommandType.Text;
        private SqlConnection mConnection;
        private SqlParameterCollection mParameters = new SqlParameterCollection();
        private MySqlCommand mCommand;
        private List<KeyValuePair<SqlParameter, MySqlParameter>> mOutputParameters = new List<KeyValuePair<SqlParameter, MySqlParameter>>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the stored procedure name or statement.
        /// </summary>
        public string CommandText
        {
            get { return mCommandText; }
            set { mCommandText = value; }
        }

        /// <summary>
        /// Gets or sets how CommandText is read.
        /// </summary>
        public CommandType CommandType
        {
            get { return mCommandType; }
            set { mCommandType = value; }
        }

        /// <summary>
        /// Gets or sets the connection the command runs on.
        /// </summary>
        public SqlConnection Connection
        {
            get { return mConnection; }
            set { mConnection = value; }
        }

        /// <summary>
        /// Gets the parameters of the command.
        /// </summary>
        public SqlParameterCollection Parameters
        {
            get { return mParameters; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a command without text or connection.
        /// </summary>
        public SqlCommand()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the command and returns the number of rows it changed.
        /// </summary>
        public int ExecuteNonQuery()
        {
            int rowCount = Prepare().ExecuteNonQuery();
            TakeOutputValues();

            return rowCount;
        }

        /// <summary>
        /// Runs the command and returns a reader over the rows it selected.
        /// </summary>
        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(this, Prepare().ExecuteReader());
        }

        /// <summary>
        /// Releases the MariaDB command of the last call.
        /// </summary>
        private void DisposeCommand()
        {
            if (mCommand != null)
            {
                mCommand.Dispose();
                mCommand = null;
            }
        }

        /// <summary>
        /// Sets the values MariaDB handed back on the output and return value parameters.
        /// </summary>
        internal void TakeOutputValues()
        {
            foreach (KeyValuePair<SqlParameter, MySqlParameter> pair in mOutputParameters)
            {
                pair.Key.SetValueFrom(pair.Value);
            }

            mOutputParameters.Clear();
        }

        private MySqlCommand Prepare()
        {
            if (mConnection == null)
            {
                throw new InvalidOperationException("The command has no connection.");
            }

            DisposeCommand();
            mCommand = new MySqlCommand(mCommandText, mConnection.Connection);
            mCommand.CommandType = mCommandType;
            mOutputParameters.Clear();

            foreach (SqlParameter parameter in mParameters)
            {
                MySqlParameter mySqlParameter = parameter.ToMySqlParameter();
                mCommand.Parameters.Add(mySqlParameter);

                if (parameter.Direction != ParameterDirection.Input)
                {
                    mOutputParameters.Add(new KeyValuePair<SqlParameter, MySqlParameter>(parameter, mySqlParameter));
                }
            }

            return mCommand;
        }

        #endregion
    }
}
