/*
 * Stands in for SQL Server's client (System.Data.SqlClient.SqlParameter): a named, typed value
 * passed to a stored procedure, or one handed back by it (output and return value parameters).
 * A value handed back by MariaDB is turned into the .NET type SQL Server's client gives for the
 * parameter's SqlDbType, so callers can cast it as they would there.
 */
using System.Globalization;
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A parameter of a stored procedure call.
    /// </summary>
    public sealed class SqlParameter
    {
        #region Fields

        private string mParameterName;
        private SqlDbType mSqlDbType;
        private int mSize;
        private ParameterDirection mDirection;
        private object mValue;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the parameter is passed in, handed back, or both.
        /// </summary>
        public ParameterDirection Direction
        {
            get { return mDirection; }
            set { mDirection = value; }
        }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        public object Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an input parameter of the given name, type and size.
        /// </summary>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="dbType">The SQL Server type of the parameter.</param>
        /// <param name="size">The largest size of the value.</param>
        public SqlParameter(string parameterName, SqlDbType dbType, int size)
        {
            mParameterName = parameterName;
            mSqlDbType = dbType;
            mSize = size;
            mDirection = ParameterDirection.Input;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes the MariaDB parameter for this parameter. A return value is an OUT parameter of the
        /// procedure, of the same name.
        /// </summary>
        internal MySqlParameter ToMySqlParameter()
        {
            MySqlParameter parameter = new MySqlParameter(mParameterName, ToMySqlDbType(mSqlDbType));
            parameter.Direction = (mDirection == ParameterDirection.ReturnValue ? ParameterDirection.Output : mDirection);
            parameter.Size = mSize;
            parameter.Value = mValue;

            return parameter;
        }

        /// <summary>
        /// Takes the value MariaDB handed back, as the .NET type of this parameter's SqlDbType.
        /// </summary>
        internal void SetValueFrom(MySqlParameter parameter)
        {
            object value = parameter.Value;
            if (value == null || value is DBNull)
            {
                mValue = DBNull.Value;
                return;
            }

            switch (mSqlDbType)
            {
                case SqlDbType.Int:
                    mValue = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    break;

                case SqlDbType.TinyInt:
                    mValue = Convert.ToByte(value, CultureInfo.InvariantCulture);
                    break;

                case SqlDbType.DateTime:
                    mValue = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    break;

                case SqlDbType.VarChar:
                case SqlDbType.Text:
                    mValue = (value is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])value) : Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;

                default:
                    mValue = value;
                    break;
            }
        }

        private static MySqlDbType ToMySqlDbType(SqlDbType dbType)
        {
            switch (dbType)
            {
                case SqlDbType.Int:
                    return MySqlDbType.Int32;

                case SqlDbType.TinyInt:
                    return MySqlDbType.UByte;

                case SqlDbType.DateTime:
                    return MySqlDbType.DateTime;

                case SqlDbType.VarChar:
                    return MySqlDbType.VarChar;

                case SqlDbType.Text:
                    return MySqlDbType.LongText;

                case SqlDbType.Image:
                    return MySqlDbType.LongBlob;

                default:
                    throw new NotSupportedException("SqlDbType." + dbType + " is not handed to MariaDB by this client.");
            }
        }

        #endregion
    }
}
