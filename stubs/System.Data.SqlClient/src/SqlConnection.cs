/*
 * Stands in for SQL Server's client (System.Data.SqlClient.SqlConnection): the connection is a
 * MariaDB connection through MySqlConnector. The SQL Server connection string keeps its meaning:
 * Initial Catalog names the database, and a Data Source on this machine (localhost, "." or
 * "(local)", with any instance name) is the local MariaDB server, reached on its unix socket
 * (MYSQL_UNIX_PORT, or Debian's /run/mysqld/mysqld.sock). Integrated Security logs in as the
 * current user through MariaDB's unix-socket login; otherwise User ID and Password are used.
 */
using System.Data.Common;
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// An open or closed connection to the database server.
    /// </summary>
    public sealed class SqlConnection
    {
        #region Constants

        private const string DefaultSocketPath = "/run/mysqld/mysqld.sock";

        #endregion

        #region Fields

        private MySqlConnection mConnection;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the state of the connection.
        /// </summary>
        public ConnectionState State
        {
            get { return mConnection.State; }
        }

        /// <summary>
        /// Gets the MariaDB connection behind this connection.
        /// </summary>
        internal MySqlConnection Connection
        {
            get { return mConnection; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a closed connection from a SQL Server connection string.
        /// </summary>
        /// <param name="connectionString">The SQL Server connection string.</param>
        public SqlConnection(string connectionString)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            mConnection = new MySqlConnection(ToMariaDbConnectionString(connectionString));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the connection.
        /// </summary>
        public void Open()
        {
            mConnection.Open();
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Close()
        {
            mConnection.Close();
        }

        private static string ToMariaDbConnectionString(string connectionString)
        {
            DbConnectionStringBuilder sqlServer = new DbConnectionStringBuilder();
            sqlServer.ConnectionString = connectionString;

            MySqlConnectionStringBuilder mariaDb = new MySqlConnectionStringBuilder();
            mariaDb.Database = GetValue(sqlServer, "", "Initial Catalog", "Database");
            mariaDb.TreatTinyAsBoolean = false;

            // The instance name after a backslash picks one of SQL Server's instances; this machine has one server.
            string host = GetValue(sqlServer, "localhost", "Data Source", "Server", "Address").Split('\\')[0].Trim();
            if (host == "localhost" || host == "." || host == "(local)" || host == "")
            {
                string socketPath = Environment.GetEnvironmentVariable("MYSQL_UNIX_PORT");
                mariaDb.Server = (string.IsNullOrEmpty(socketPath) ? DefaultSocketPath : socketPath);
                mariaDb.ConnectionProtocol = MySqlConnectionProtocol.UnixSocket;
            }
            else
            {
                mariaDb.Server = host;
            }

            string integratedSecurity = GetValue(sqlServer, "false", "Integrated Security", "Trusted_Connection");
            if (integratedSecurity.Equals("true", StringComparison.OrdinalIgnoreCase)
                || integratedSecurity.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || integratedSecurity.Equals("sspi", StringComparison.OrdinalIgnoreCase))
            {
                mariaDb.UserID = Environment.UserName;
            }
            else
            {
                mariaDb.UserID = GetValue(sqlServer, "", "User ID", "UID");
                mariaDb.Password = GetValue(sqlServer, "", "Password", "PWD");
            }

            return mariaDb.ConnectionString;
        }

        private static string GetValue(DbConnectionStringBuilder builder, string defaultValue, params string[] keys)
        {
            foreach (string key in keys)
            {
                object value;
                if (builder.TryGetValue(key, out value))
                {
                    return value.ToString();
                }
            }

            return defaultValue;
        }

        #endregion
    }
}
