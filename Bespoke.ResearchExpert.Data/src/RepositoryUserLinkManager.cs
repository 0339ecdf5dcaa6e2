/*
 * Manages links between a repository, a user and a role through stored procedures on one shared
 * SqlDataProvider, which Init must set first. A link is identified by the pair of repository key
 * and user key, while the role key is data carried on the link. Each public method locks the
 * provider, sets the command name and parameters, and executes, or hands off to a private helper
 * that executes and maps the RepositoryKey, UserKey and RoleKey columns. ResetQuery runs in a
 * finally block so the shared provider is reset before the lock is released.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
    [DataManager("Init")]
    public static class RepositoryUserLinkManager
    {
        /// <summary>
        /// Shared by every method in this class; it stays null until Init runs, and each later Init
        /// call replaces it.
        /// </summary>
        private static SqlDataProvider sDataProvider;

        public static void Init(SqlDataProvider dataProvider)
        {
            sDataProvider = dataProvider;
        }
        public static void AddRepositoryUserLink(RepositoryUserLinkRecord rul)
        {
            // Checks that Init has supplied a provider before the lock below tries to use it.
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "AddRepositoryUserLink";
                    sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, rul.RepositoryKey);
                    sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, rul.UserKey);
                    // The add sends all three keys and adds no return-value parameter, so the
                    // method returns no result from the procedure.
                    sDataProvider.AddParameter("@RoleKey", SqlDbType.Int, ParameterDirection.Input, RoleRecord.KeySize, rul.RoleKey);

                    sDataProvider.ExecuteNonQuery();
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        public static bool DeleteRepositoryUserLink(RepositoryUserLinkRecord rul)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "DeleteRepositoryUserLink";
                    // Delete sends only the repository key and user key; the role is not part of
                    // what identifies the link.
                    sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, rul.RepositoryKey);
                    sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, rul.UserKey);
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // Convert.ToBoolean gives false for a return value of 0 and true for any other
                    // number.
                    return Convert.ToBoolean(retParam.Value);
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        public static RepositoryUserLinkRecordList LoadRepositoryUserLinkByRepositoryKey(Int32 repositoryKey)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadRepositoryUserLinkByRepositoryKey";
                sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, repositoryKey);

                // There is no try/finally here, because the helper resets the provider after
                // running the query.
                return RetrieveMultipleRepositoryUserLinkRecords();
            }
        }

        public static RepositoryUserLinkRecordList LoadRepositoryUserLinkByUserKey(Int32 userKey)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadRepositoryUserLinkByUserKey";
                sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, userKey);

                // This call and the load by repository key share one reader loop; they differ only
                // in procedure name and filter parameter.
                return RetrieveMultipleRepositoryUserLinkRecords();
            }
        }

        public static bool RetrieveRepositoryUserLinkByKey(Int32 repositoryKey, Int32 userKey, out RepositoryUserLinkRecord rul)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrieveRepositoryUserLinkByKey";
                sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, repositoryKey);
                sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, userKey);

                // The helper adds the return-value parameter after the two key parameters set
                // above.
                return RetrieveRepositoryUserLink(out rul);
            }
        }

        public static bool UpdateRepositoryUserLink(RepositoryUserLinkRecord rul)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "UpdateRepositoryUserLink";
                    sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, rul.RepositoryKey);
                    sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, rul.UserKey);
                    // Both keys and the role key are sent; the procedure's return value alone
                    // decides the result.
                    sDataProvider.AddParameter("@RoleKey", SqlDbType.Int, ParameterDirection.Input, RoleRecord.KeySize, rul.RoleKey);
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    return Convert.ToBoolean(retParam.Value);
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        // === Helper Methods ===
        private static bool RetrieveRepositoryUserLink(out RepositoryUserLinkRecord rul)
        {
            try
            {
                rul = null;

                // Monitor locks are reentrant, so the lock already held by the public caller does
                // not block here.
                lock (sDataProvider)
                {
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteQuery();

                    // At most one row is read. When no row comes back, rul stays null.
                    if (sDataProvider.DataReader.Read())
                    {
                        rul = new RepositoryUserLinkRecord();
                        rul.RepositoryKey = sDataProvider.ReadValue<Int32>("RepositoryKey");
                        rul.UserKey = sDataProvider.ReadValue<Int32>("UserKey");
                        rul.RoleKey = sDataProvider.ReadValue<Int32>("RoleKey");
                    }

                    // EndQuery comes before retParam is read, because SqlClient fills return-value
                    // parameters only after the data reader is closed.
                    sDataProvider.EndQuery();

                    // This result comes from the procedure's return value, independent of whether
                    // a row was read.
                    return Convert.ToBoolean(retParam.Value);
                }
            }
            finally
            {
                sDataProvider.ResetQuery();
            }
        }
        private static RepositoryUserLinkRecordList RetrieveMultipleRepositoryUserLinkRecords()
        {
            RepositoryUserLinkRecordList rulList = new RepositoryUserLinkRecordList();

            try
            {
                lock (sDataProvider)
                {
                    RepositoryUserLinkRecord rul;
                    sDataProvider.ExecuteQuery();

                    // Each row becomes a new record in reader order. No rows gives an empty list,
                    // not null.
                    while (sDataProvider.DataReader.Read())
                    {
                        rul = new RepositoryUserLinkRecord();
                        rul.RepositoryKey = sDataProvider.ReadValue<Int32>("RepositoryKey");
                        rul.UserKey = sDataProvider.ReadValue<Int32>("UserKey");
                        rul.RoleKey = sDataProvider.ReadValue<Int32>("RoleKey");

                        rulList.Add(rul);
                    }

                    return rulList;
                }
            }
            finally
            {
                sDataProvider.ResetQuery();
            }
        }
    }
}
