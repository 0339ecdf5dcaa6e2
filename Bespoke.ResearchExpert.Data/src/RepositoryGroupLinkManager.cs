/*
 * Maintains links that tie a repository and a group together with a role, using stored procedures
 * on one shared SqlDataProvider that Init must set first. A link is picked out by its repository
 * key and group key together, and the role key is the value it carries. Writes set their
 * parameters and execute directly. Lookups by repository, by group or by the key pair go through
 * RetrieveMultipleRepositoryGroupLinkRecords or RetrieveRepositoryGroupLink, which read the
 * RepositoryKey, GroupKey and RoleKey columns into RepositoryGroupLinkRecord objects. Each method
 * locks the provider so one command is built and run at a time, and each execution is followed by
 * ResetQuery in a finally block.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data;

using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
    // <summary>
    // Provides a set of methods to manipulate the RepositoryGroupLink table.
    // </summary>
    [DataManager("Init")]
    public static class RepositoryGroupLinkManager
    {

        /// <summary>
        /// The provider and lock object shared by every method here.
        /// </summary>
        private static SqlDataProvider sDataProvider;

        /// <summary>
        /// Replaces the provider for all later calls; every other method asserts that it has been
        /// set.
        /// </summary>
        public static void Init(SqlDataProvider dataProvider)
        {
            sDataProvider = dataProvider;
        }

        // <summary>
        // Invokes a stored procedure to add a new record to the RepositoryGroupLink table
        // </summary>
        public static void AddRepositoryGroupLink(RepositoryGroupLinkRecord rgl)
        {
            // Fails early if Init has not been called.
            Assert.ParamIsNotNull(sDataProvider);
            // The lock keeps another thread's parameters out of this command between set-up and
            // execution.
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "AddRepositoryGroupLink";

                    // The three keys are sent with sizes taken from their own record types.
                    sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, rgl.RepositoryKey);
                    sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, rgl.GroupKey);
                    sDataProvider.AddParameter("@RoleKey", SqlDbType.Int, ParameterDirection.Input, RoleRecord.KeySize, rgl.RoleKey);

                    // No return value is registered, so the caller learns of a problem only if
                    // execution throws.
                    sDataProvider.ExecuteNonQuery();
                }
                finally
                {
                    // Runs even when execution throws, so the next command starts from a reset
                    // provider.
                    sDataProvider.ResetQuery();
                }
            }
        }

        // <summary>
        // Deletes a repository group link
        // </summary>
        // <param name="rgl">the repository group link</param>
        // <returns>true if deleted, false otherwise</returns>
        public static bool DeleteRepositoryGroupLink(RepositoryGroupLinkRecord rgl)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "DeleteRepositoryGroupLink";
                    // Both keys are sent to pick out one link; the role key is not part of the
                    // delete.
                    sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, rgl.RepositoryKey);
                    sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, rgl.GroupKey);

                    SqlParameter result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // A return of 0 reads as false (nothing deleted), and any non-zero value reads
                    // as true.
                    return Convert.ToBoolean(result.Value);
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }

        }

        // <summary>
        // Invokes a stored procedure to view the list of RepositoryGroupLink records
        // </summary>
        // output parameter - list of RepositoryGroupLink records
        public static RepositoryGroupLinkRecordList LoadRepositoryGroupLinkByRepositoryKey(int repositoryKey)
        {
            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadRepositoryGroupLinkByRepositoryKey";
                // Filters links by repository; the helper then executes the query and resets the
                // provider.
                sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, repositoryKey);
                // Never null: the helper creates the list before querying, so a repository with no
                // links gives an empty list.
                return RetrieveMultipleRepositoryGroupLinkRecords();
            }

        }

        // <summary>
        // Invokes a stored procedure to view the list of RepositoryGroupLink records
        // </summary>
        // output parameter - list of RepositoryGroupLink records
        public static RepositoryGroupLinkRecordList LoadRepositoryGroupLinkByGroupKey(int groupKey)
        {
            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadRepositoryGroupLinkByGroupKey";
                // Same flow as the repository lookup, filtered by group instead.
                sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, groupKey);
                return RetrieveMultipleRepositoryGroupLinkRecords();
            }

        }

        // <summary>
        // Returns the group link record matching the specified key
        // </summary> 
        // <param name="groupKey">The group key</param>
        // <returns>true if found</returns>
        public static bool RetrieveRepositoryGroupLinkByKey(int repositoryKey, int groupKey, out RepositoryGroupLinkRecord rgl)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrieveRepositoryGroupLinkByKey";
                // Both halves of the link's key are sent for a single-record lookup.
                sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, repositoryKey);
                sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, groupKey);
                // Found or not comes from the return value; rgl is null when no row was read.
                return RetrieveRepositoryGroupLink(out rgl);
            }
        }

        // <summary>
        // Invokes a stored procedure to update an existing record in the RepositoryGroupLink table
        // </summary>
        // output parameter - operation successful
        public static bool UpdateRepositoryGroupLink(RepositoryGroupLinkRecord rgl)
        {
            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "UpdateRepositoryGroupLink";

                    // The repository and group keys are the same pair the delete and lookup use to
                    // pick a link, and the role key is sent alongside them.
                    sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, rgl.RepositoryKey);
                    sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, rgl.GroupKey);
                    sDataProvider.AddParameter("@RoleKey", SqlDbType.Int, ParameterDirection.Input, RoleRecord.KeySize, rgl.RoleKey);

                    SqlParameter result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // Any non-zero return value reads as true, and 0 reads as false.
                    return Convert.ToBoolean(result.Value);

                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        // <summary>
        // Gets a RepositoryGroupLink record. Accessible by the package only
        // </summary>
        // <param name="rgl">RepositoryGroupLink record</param>
        // <returns>True if record found</returns>
        private static bool RetrieveRepositoryGroupLink(out RepositoryGroupLinkRecord rgl)
        {
            try
            {
                // Set first so the out parameter is assigned on every path that returns.
                rgl = null;

                SqlParameter result = null;

                lock (sDataProvider)
                {
                    // Registered before execution so the procedure's return value has somewhere to
                    // land.
                    result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteQuery();

                    // Only the first row is mapped; a second row would be ignored.
                    if (sDataProvider.DataReader.Read())
                    {
                        rgl = new RepositoryGroupLinkRecord();

                        rgl.RepositoryKey = sDataProvider.ReadValue<int>("RepositoryKey");
                        rgl.GroupKey = sDataProvider.ReadValue<int>("GroupKey");
                        rgl.RoleKey = sDataProvider.ReadValue<int>("RoleKey");
                    }

                    // The return value is read after EndQuery because SqlClient fills return
                    // values only once the reader's results are done.
                    sDataProvider.EndQuery();
                    return Convert.ToBoolean(result.Value);
                }

            }
            finally
            {
                // Also resets the command and key parameters set by
                // RetrieveRepositoryGroupLinkByKey.
                sDataProvider.ResetQuery();
            }

        }

        // <summary>
        // Returns a list of all repository group link matching the criteria
        // </summary>
        // <returns>a RepositoryGroupLinkRecordList</returns>
        private static RepositoryGroupLinkRecordList RetrieveMultipleRepositoryGroupLinkRecords()
        {
            // Created before querying, so no matching rows give an empty list.
            RepositoryGroupLinkRecordList repositoryGroupLinkRecords = new RepositoryGroupLinkRecordList();
            try
            {
                lock (sDataProvider)
                {
                    sDataProvider.ExecuteQuery();
                    // Each row adds one record; for example, a repository linked to three groups
                    // yields three records.
                    while (sDataProvider.DataReader.Read())
                    {
                        RepositoryGroupLinkRecord rg = new RepositoryGroupLinkRecord();

                        rg.RepositoryKey = sDataProvider.ReadValue<int>("RepositoryKey");
                        rg.GroupKey = sDataProvider.ReadValue<int>("GroupKey");
                        rg.RoleKey = sDataProvider.ReadValue<int>("RoleKey");

                        repositoryGroupLinkRecords.Add(rg);

                    }

                    return repositoryGroupLinkRecords;
                }
            }
            finally
            {
                // Runs after the return or on failure, leaving the provider ready for the next
                // command.
                sDataProvider.ResetQuery();
            }
        }
    }
}
