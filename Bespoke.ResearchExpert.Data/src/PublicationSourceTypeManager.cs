/*
 * Adds, deletes, updates, lists and looks up publication source types by running named stored
 * procedures through one shared SqlDataProvider, which Init must set first. Each public method
 * locks that provider, sets CommandText and parameters on it, and executes. Because the command
 * state lives on the shared object, the lock keeps concurrent callers from mixing their
 * parameters. Reads go through two private helpers that map the "Key" and "Name" columns onto
 * PublicationSourceTypeRecord objects. ResetQuery runs in a finally block, either in the method
 * itself or in the helper it calls, so the provider is reset before the lock is released.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
    [DataManager("Init")]
    public static class PublicationSourceTypeManager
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
        public static void AddPublicationSourceType(PublicationSourceTypeRecord publicationSourceType)
        {
            // Checks that Init has supplied a provider before the lock below tries to use it.
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "AddPublicationSourceType";
                    sDataProvider.AddParameter("@Name", SqlDbType.VarChar, ParameterDirection.Input, PublicationSourceTypeRecord.NameSize, publicationSourceType.Name);
                    // The procedure's return value is taken as the new key and written back onto
                    // the passed record, so the caller's object carries its key once the call
                    // returns.
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();
                    publicationSourceType.Key = (int)retParam.Value;
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        public static bool DeletePublicationSourceType(PublicationSourceTypeRecord publicationSourceType)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "DeletePublicationSourceType";
                    sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, publicationSourceType.Key);
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // Convert.ToBoolean turns a return value of 0 into false and any other number
                    // into true; for example, 1 gives true.
                    return Convert.ToBoolean(retParam.Value);
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        public static PublicationSourceTypeRecordList LoadPublicationSourceType()
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "LoadPublicationSourceType";
                // There is no try/finally here, because the helper resets the provider in its own
                // finally block.
                return RetrieveMultiplePublicationSourceTypes();
            }
        }

        public static bool RetrievePublicationSourceTypeByKey(Int32 key, out PublicationSourceTypeRecord publicationSourceType)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrievePublicationSourceTypeByKey";
                sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, PublicationSourceTypeRecord.KeySize, key);

                // The helper adds the return-value parameter after @Key, so the order of
                // parameters on the provider is @Key first, then the return value.
                return RetrievePublicationSourceType(out publicationSourceType);
            }
        }

        public static bool RetrievePublicationSourceTypeByName(String name, out PublicationSourceTypeRecord publicationSourceType)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrievePublicationSourceTypeByName";
                sDataProvider.AddParameter("@Name", SqlDbType.VarChar, ParameterDirection.Input, PublicationSourceTypeRecord.NameSize, name);

                return RetrievePublicationSourceType(out publicationSourceType);
            }
        }

        public static bool UpdatePublicationSourceType(PublicationSourceTypeRecord publicationSourceType)
        {
            Assert.ParamIsNotNull(sDataProvider);
            lock (sDataProvider)
            {
                try
                {
                    sDataProvider.CommandText = "UpdatePublicationSourceType";
                    // The key selects the row to change and the name carries the new value; both
                    // come from the passed record.
                    sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, PublicationSourceTypeRecord.KeySize, publicationSourceType.Key);
                    sDataProvider.AddParameter("@Name", SqlDbType.VarChar, ParameterDirection.Input, PublicationSourceTypeRecord.NameSize, publicationSourceType.Name);
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteNonQuery();

                    // True only when the procedure returns a nonzero value.
                    return Convert.ToBoolean(retParam.Value);
                }
                finally
                {
                    sDataProvider.ResetQuery();
                }
            }
        }

        // === Helper Methods ===
        private static bool RetrievePublicationSourceType(out PublicationSourceTypeRecord publicationSourceType)
        {
            try
            {
                publicationSourceType = null;

                // Monitor locks are reentrant, so taking the lock again while the public caller
                // already holds it does not block.
                lock (sDataProvider)
                {
                    SqlParameter retParam = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteQuery();

                    // Only the first row is read. Any further rows are ignored, and when no row
                    // comes back the out value stays null.
                    if (sDataProvider.DataReader.Read())
                    {
                        publicationSourceType = new PublicationSourceTypeRecord();
                        publicationSourceType.Key = sDataProvider.ReadValue<Int32>("Key");
                        publicationSourceType.Name = sDataProvider.ReadValue<String>("Name");
                    }

                    // EndQuery comes before retParam is read, because SqlClient fills return-value
                    // parameters only after the data reader is closed.
                    sDataProvider.EndQuery();

                    // The result comes from the procedure's return value, not from whether a row
                    // was found. So a true result with a null record, or a false result with a
                    // filled one, can both occur.
                    return Convert.ToBoolean(retParam.Value);
                }
            }
            finally
            {
                sDataProvider.ResetQuery();
            }
        }
        private static PublicationSourceTypeRecordList RetrieveMultiplePublicationSourceTypes()
        {
            PublicationSourceTypeRecordList publicationSourceTypeList = new PublicationSourceTypeRecordList();

            try
            {
                lock (sDataProvider)
                {
                    PublicationSourceTypeRecord publicationSourceType;
                    sDataProvider.ExecuteQuery();

                    // Each row becomes a new record and is added in reader order. An empty result
                    // gives an empty list, never null.
                    while (sDataProvider.DataReader.Read())
                    {
                        publicationSourceType = new PublicationSourceTypeRecord();
                        publicationSourceType.Key = sDataProvider.ReadValue<Int32>("Key");
                        publicationSourceType.Name = sDataProvider.ReadValue<String>("Name");

                        publicationSourceTypeList.Add(publicationSourceType);
                    }

                    // The return value is computed first, and the finally block below still runs
                    // ResetQuery before control leaves the method.
                    return publicationSourceTypeList;
                }
            }
            finally
            {
                sDataProvider.ResetQuery();
            }
        }
    }
}
