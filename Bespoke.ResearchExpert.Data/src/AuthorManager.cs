/*
 * Wraps the author stored procedures behind static calls that share one SqlDataProvider, which
 * Init must store before any other method is used. Each public method locks that provider, sets
 * the command text and parameters, then either executes directly or hands off to RetrieveAuthor or
 * RetrieveMultipleAuthors. Those helpers run the query and map the Key, FullName and Affiliation
 * columns onto AuthorRecord objects. Results come back through the procedure's return value: the
 * new key for adds, and a true/false flag for deletes, updates and single lookups. Finally blocks
 * reset the shared provider so a failed execution does not leave its command behind.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data;

using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
    /// <summary>
    /// Static holder for author data access; the attribute's argument matches the name of Init, and
    /// no other member works until Init has been given a provider.
    /// </summary>
    [DataManager("Init")]
    public static class AuthorManager
    {
        /// <summary>
        /// The one provider shared by every method and thread here; it is also the lock object, so
        /// only one author command is built or run at a time through this class.
        /// </summary>
        private static SqlDataProvider sDataProvider;

        /// <summary>
        /// Stores the provider for all later calls; calling it again replaces the provider for
        /// every method in this class.
        /// </summary>
        public static void Init(SqlDataProvider dataProvider)
        {
            sDataProvider = dataProvider;
        }

        // <summary>
        // Invokes a stored procedure to add a new record to the author table
        // </summary>
        public static void AddAuthor(AuthorRecord author)
        {

            // Guards against use before Init has supplied a provider.
            Assert.ParamIsNotNull(sDataProvider);
            // Locking the shared provider keeps another thread from adding parameters or changing
            // the command text between set-up and execution.
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "AddAuthor";

                    // String sizes come from AuthorRecord, so both VarChar parameters use the
                    // lengths that type declares.
                    sDataProvider.AddParameter("@FullName", SqlDbType.VarChar, ParameterDirection.Input, AuthorRecord.FullNameSize, author.FullName);
                    sDataProvider.AddParameter("@Affiliation", SqlDbType.VarChar, ParameterDirection.Input, AuthorRecord.AffiliationSize, author.Affiliation);

                    // And a return value
                    SqlParameter result = sDataProvider.AddReturnValueParameter();

                    // The new key arrives as the procedure's return value, so the return parameter
                    // has to be registered before this call; for example, a return of 42 sets
                    // author.Key to 42.
                    sDataProvider.ExecuteNonQuery();

                    // Set the key
                    author.Key = (int)result.Value;
                }
                finally
                {
                    // Runs whether or not execution threw, so the shared provider does not carry
                    // this call's command and parameters into the next caller.
                    sDataProvider.ResetQuery();
                }
            }
        }

        // <summary>
        // Deletes the author.
        // </summary>
        // <param name="author">author record to delete</param>
        // <returns>true if deleted, false otherwise</returns>
        public static bool DeleteAuthor(AuthorRecord author)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "DeleteAuthor";
                    // Only the key is sent, so it alone decides which row is deleted; the other
                    // fields of the record are ignored.
                    sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, author.Key);

                    SqlParameter result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // Convert.ToBoolean maps the integer return value: 0 gives false, and any
                    // other value, such as 1, gives true.
                    return Convert.ToBoolean(result.Value);
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        // <summary>
        // Invokes a stored procedure to view the list of authors
        // </summary>
        // output parameter - list of authors
        public static AuthorRecordList LoadAuthor()
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                // The command text is set under the lock, and RetrieveMultipleAuthors takes the
                // same lock again; .NET monitors are re-entrant, so the nested lock does not block
                // this thread.
                sDataProvider.CommandText = "LoadAuthor";
                return RetrieveMultipleAuthors();
            }

        }

        // <summary>
        // Gets an author record
        // </summary>
        // <param name="key">the key of the record</param>
        // <returns>true if found</returns>
        public static bool RetrieveAuthorByKey(int key, out AuthorRecord author)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrieveAuthorByKey";
                // This parameter is left on the provider for RetrieveAuthor, which executes it and
                // resets it, so both steps have to stay under the same lock.
                sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, AuthorRecord.KeySize, key);

                // Whether the author counts as found comes from the procedure's return value, not
                // from whether a row was read.
                return RetrieveAuthor(out author);

            }

        }

        // <summary>
        // Gets an author record
        // </summary>
        // <param name="fullName">the full name of the author</param>
        // <returns>true if found</returns>
        public static bool RetrieveAuthorByFullName(string fullName, out AuthorRecord author)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrieveAuthorByFullName";
                // Looks the author up by name instead of key, using the same parameter size as
                // AddAuthor.
                sDataProvider.AddParameter("@FullName", SqlDbType.VarChar, ParameterDirection.Input, AuthorRecord.FullNameSize, fullName);

                return RetrieveAuthor(out author);

            }

        }



        // <summary>
        // Invokes a stored procedure to update an existing record in the author table
        // </summary>
        // output parameter - operation successful
        public static bool UpdateAuthor(AuthorRecord author)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                try
                {

                    sDataProvider.CommandText = "UpdateAuthor";

                    // The key picks the row; the full name and affiliation are the values written
                    // to it.
                    sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, AuthorRecord.KeySize, author.Key);
                    sDataProvider.AddParameter("@FullName", SqlDbType.VarChar, ParameterDirection.Input, AuthorRecord.FullNameSize, author.FullName);
                    sDataProvider.AddParameter("@Affiliation", SqlDbType.VarChar, ParameterDirection.Input, AuthorRecord.AffiliationSize, author.Affiliation);

                    // And a return value
                    SqlParameter result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // A return of 0 reads as false, and any non-zero value reads as true.
                    return Convert.ToBoolean(result.Value);

                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        // <summary>
        // Gets a single author
        // </summary>
        // <param name="author">the return value</param>
        // <returns>true if author is valid, false otherwise</returns>
        private static bool RetrieveAuthor(out AuthorRecord author)
        {

            try
            {
                // Set first so the out parameter is assigned on every path and stays null when no
                // row comes back.
                author = null;

                SqlParameter result = null;

                lock (sDataProvider)
                {

                    // Registered before execution so that it can receive the procedure's return
                    // value.
                    result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteQuery();

                    // Only the first row is mapped; any further rows are ignored.
                    if (sDataProvider.DataReader.Read())
                    {

                        author = new AuthorRecord();
                        author.Key = sDataProvider.ReadValue<int>("Key");
                        author.FullName = sDataProvider.ReadValue<string>("FullName");
                        author.Affiliation = sDataProvider.ReadValue<string>("Affiliation");
                    }

                    // The return value is read only after EndQuery, because SqlClient fills return
                    // values once the reader's results are finished.
                    sDataProvider.EndQuery();
                    return Convert.ToBoolean(result.Value);
                }

            }
            finally
            {
                // This reset also covers the command and parameters set by the public caller,
                // which has no finally block of its own.
                sDataProvider.ResetQuery();
            }
        }

        // <summary>
        // Returns a list of all authors matching the criteria
        // </summary>
        // <returns>an AuthorRecordList</returns>
        private static AuthorRecordList RetrieveMultipleAuthors()
        {

            // Created before the query, so an empty result set gives an empty list rather than
            // null.
            AuthorRecordList authors = new AuthorRecordList();

            try
            {

                lock (sDataProvider)
                {
                    sDataProvider.ExecuteQuery();

                    // Each row becomes a new AuthorRecord, so three rows give a list of three in
                    // reader order.
                    while (sDataProvider.DataReader.Read())
                    {
                        AuthorRecord author = new AuthorRecord();
                        author.Key = sDataProvider.ReadValue<int>("Key");
                        author.FullName = sDataProvider.ReadValue<string>("FullName");
                        author.Affiliation = sDataProvider.ReadValue<string>("Affiliation");
                        authors.Add(author);
                    }

                    return authors;
                }

            }
            finally
            {
                // Runs after the return as well as on failure; a partly filled list is lost if the
                // read throws.
                sDataProvider.ResetQuery();
            }
        }
    }
}
