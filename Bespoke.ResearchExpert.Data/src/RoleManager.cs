/*
 * Gives read-only access to roles, either as a full list or as one role looked up by key, through
 * stored procedures on a shared SqlDataProvider that Init must set first. Both public methods lock
 * the provider and set the command, then a private helper executes it, maps the Key, Name and
 * Description columns onto RoleRecord objects, and resets the provider in a finally block.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
    [DataManager("Init")]
    public static class RoleManager
    {
        /// <summary>
        /// Shared by every method in this class; it stays null until Init runs.
        /// </summary>
        private static SqlDataProvider sDataProvider;

        public static void Init(SqlDataProvider dataProvider)
        {
            sDataProvider = dataProvider;
        }
        public static RoleRecordList LoadRole()
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadRole";
                // There is no try/finally here, because RetrieveMultipleRoles resets the provider
                // once the list is built.
                return RetrieveMultipleRoles();
            }
        }

        public static bool RetrieveRoleByKey(Int32 key, out RoleRecord role)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrieveRoleByKey";
                // The helper adds the return-value parameter after @Key.
                sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, RoleRecord.KeySize, key);

                return RetrieveRole(out role);
            }
        }

        // === Helper Methods ===
        private static bool RetrieveRole(out RoleRecord role)
        {
            try
            {
                role = null;

                // Monitor locks are reentrant, so the lock already held by RetrieveRoleByKey does
                // not block here.
                lock (sDataProvider)
                {
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteQuery();

                    // Only the first row is mapped; no row leaves role null.
                    if (sDataProvider.DataReader.Read())
                    {
                        role = new RoleRecord();
                        role.Key = sDataProvider.ReadValue<Int32>("Key");
                        role.Name = sDataProvider.ReadValue<String>("Name");
                        role.Description = sDataProvider.ReadValue<String>("Description");
                    }

                    // EndQuery comes before retParam is read, because SqlClient fills return-value
                    // parameters only after the data reader is closed.
                    sDataProvider.EndQuery();

                    // Nonzero gives true and 0 gives false, whether or not a row was found.
                    return Convert.ToBoolean(retParam.Value);
                }
            }
            finally
            {
                sDataProvider.ResetQuery();
            }
        }
        private static RoleRecordList RetrieveMultipleRoles()
        {
            RoleRecordList roleList = new RoleRecordList();

            try
            {
                lock (sDataProvider)
                {
                    RoleRecord role;
                    sDataProvider.ExecuteQuery();

                    // No rows gives an empty list, not null.
                    while (sDataProvider.DataReader.Read())
                    {
                        role = new RoleRecord();
                        role.Key = sDataProvider.ReadValue<Int32>("Key");
                        role.Name = sDataProvider.ReadValue<String>("Name");
                        role.Description = sDataProvider.ReadValue<String>("Description");

                        roleList.Add(role);
                    }

                    return roleList;
                }
            }
            finally
            {
                sDataProvider.ResetQuery();
            }
        }
    }
}
