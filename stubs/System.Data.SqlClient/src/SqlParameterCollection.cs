/*
 * Stands in for SQL Server's client (System.Data.SqlClient.SqlParameterCollection): the
 * parameters of one command, in the order they were added.
 */
using System.Collections;
using System.Collections.Generic;

namespace System.Data.SqlClient
{
    /// <summary>
    /// The parameters of a command.
    /// </summary>
    public sealed class SqlParameterCollection : IEnumerable<SqlParameter>
    {
        #region Fields

        private List<SqlParameter> mParameters = new List<SqlParameter>();

        #endregion

        #region Methods

        /// <summary>
        /// Adds a parameter.
        /// </summary>
        /// <param name="parameter">The parameter to add.</param>
        /// <returns>The parameter added.</returns>
        public SqlParameter Add(SqlParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            mParameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Removes every parameter.
        /// </summary>
        public void Clear()
        {
            mParameters.Clear();
        }

        /// <summary>
        /// Enumerates the parameters in the order they were added.
        /// </summary>
        public IEnumerator<SqlParameter> GetEnumerator()
        {
            return mParameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
