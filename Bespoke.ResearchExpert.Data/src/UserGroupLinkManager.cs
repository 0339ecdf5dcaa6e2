/*
 * Manages links between a user, a group and a role through stored procedures on one shared
 * SqlDataProvider, which Init must set first. A link is identified by the pair of user key and
 * group key, while the role key is carried as data. Each public method locks the provider, sets
 * the command name and parameters, and either executes directly or hands off to a private helper
 * that executes and maps the UserKey, GroupKey and RoleKey columns. ResetQuery runs in a finally
 * block so the shared provider is reset before the lock is released.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
    [DataManager("Init")]
    public static class UserGroupLinkManager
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
        public static void AddUserGroupLink(UserGroupLinkRecord ugl)
        {
            // Checks that Init has supplied a provider before the lock below tries to use it.
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "AddUserGroupLink";
                    sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, ugl.UserKey);
                    sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, ugl.GroupKey);
                    // All three keys are sent, and no return-value parameter is added, so the
                    // method reports no result from the procedure.
                    sDataProvider.AddParameter("@RoleKey", SqlDbType.Int, ParameterDirection.Input, RoleRecord.KeySize, ugl.RoleKey);

                    sDataProvider.ExecuteNonQuery();
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        public static bool DeleteUserGroupLink(UserGroupLinkRecord ugl)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "DeleteUserGroupLink";
                    // Delete sends only the user key and group key; the role is not part of what
                    // identifies the link.
                    sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, ugl.UserKey);
                    sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, ugl.GroupKey);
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

        public static UserGroupLinkRecordList LoadUserGroupLinkByUserKey(Int32 userKey)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadUserGroupLinkByUserKey";
                sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, userKey);

                // There is no try/finally here, because the helper resets the provider after
                // running the query.
                return RetrieveMultipleUserGroupLinkRecords();
            }
        }

        public static UserGroupLinkRecordList LoadUserGroupLinkByGroupKey(Int32 groupKey)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadUserGroupLinkByGroupKey";
                sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, groupKey);

                // This call and the load by user key share one reader loop; they differ only in
                // procedure name and filter parameter.
                return RetrieveMultipleUserGroupLinkRecords();
            }
        }

        public static bool RetrieveUserGroupLinkByKey(Int32 userKey, Int32 groupKey, out UserGroupLinkRecord ugl)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrieveUserGroupLinkByKey";
                sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, userKey);
                sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, groupKey);

                // The helper adds the return-value parameter after the two key parameters set
                // above.
                return RetrieveUserGroupLink(out ugl);
            }
        }

        public static bool UpdateUserGroupLink(UserGroupLinkRecord ugl)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "UpdateUserGroupLink";
                    sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, ugl.UserKey);
                    sDataProvider.AddParameter("@GroupKey", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, ugl.GroupKey);
                    // Both keys and the role key are sent; the procedure's return value alone
                    // decides the result.
                    sDataProvider.AddParameter("@RoleKey", SqlDbType.Int, ParameterDirection.Input, RoleRecord.KeySize, ugl.RoleKey);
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
        private static bool RetrieveUserGroupLink(out UserGroupLinkRecord ugl)
        {
            try
            {
                ugl = null;

                // Monitor locks are reentrant, so the lock already held by the public caller does
                // not block here.
                lock (sDataProvider)
                {
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteQuery();

                    // At most one row is read. When no row comes back, ugl stays null.
                    if (sDataProvider.DataReader.Read())
                    {
                        ugl = new UserGroupLinkRecord();
                        ugl.UserKey = sDataProvider.ReadValue<Int32>("UserKey");
                        ugl.GroupKey = sDataProvider.ReadValue<Int32>("GroupKey");
                        ugl.RoleKey = sDataProvider.ReadValue<Int32>("RoleKey");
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
        private static UserGroupLinkRecordList RetrieveMultipleUserGroupLinkRecords()
        {
            UserGroupLinkRecordList uglList = new UserGroupLinkRecordList();

            try
            {
                lock (sDataProvider)
                {
                    UserGroupLinkRecord ugl;
                    sDataProvider.ExecuteQuery();

                    // Each row becomes a new record in reader order. No rows gives an empty list,
                    // not null.
                    while (sDataProvider.DataReader.Read())
                    {
                        ugl = new UserGroupLinkRecord();
                        ugl.UserKey = sDataProvider.ReadValue<Int32>("UserKey");
                        ugl.GroupKey = sDataProvider.ReadValue<Int32>("GroupKey");
                        ugl.RoleKey = sDataProvider.ReadValue<Int32>("RoleKey");

                        uglList.Add(ugl);
                    }

                    return uglList;
                }
            }
            finally
            {
                sDataProvider.ResetQuery();
            }
        }
    }
}
