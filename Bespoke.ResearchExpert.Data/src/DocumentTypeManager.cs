/*
 * Reads document types through stored procedures on one shared SqlDataProvider that Init must set
 * first; the class only reads, offering a full list and a lookup by key. Each public method locks
 * the provider and sets the command and any key parameter. It then calls
 * RetrieveMultipleDocumentTypes or RetrieveDocumentType, which execute the query, map the Key,
 * Name, FileExtension and HttpContentType columns onto DocumentTypeRecord objects, and reset the
 * provider in a finally block.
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
    // Provides a set of methods to manipulate the DocumentType table.
    // </summary>
    [DataManager("Init")]
    public static class DocumentTypeManager
    {

        /// <summary>
        /// Shared by every call and also used as the lock object, so queries through this class run
        /// one at a time.
        /// </summary>
        private static SqlDataProvider sDataProvider;


        /// <summary>
        /// Must run before any other method, since each one asserts that the provider is set.
        /// </summary>
        public static void Init(SqlDataProvider dataProvider)
        {
            sDataProvider = dataProvider;
        }


        // <summary>
        // Gets a list of all document types.
        // </summary>
        // <returns>a list of all document types</returns>
        public static DocumentTypeRecordList LoadDocumentType()
        {

            // Fails early if Init has not supplied a provider.
            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {

                // RetrieveMultipleDocumentTypes locks the same provider again; the lock is
                // re-entrant for this thread, so this does not deadlock.
                sDataProvider.CommandText = "LoadDocumentType";

                return RetrieveMultipleDocumentTypes();

            }

        }


        // <summary>
        // Returns the requested document type record.
        // </summary>
        // <param name="documentType">the output record</param>
        // <returns>true if the record was found</returns>
        public static bool RetrieveDocumentTypeByKey(int key, out DocumentTypeRecord documentType)
        {

            Assert.ParamIsNotNull(sDataProvider);

            lock (sDataProvider)
            {
                sDataProvider.CommandText = "RetrieveDocumentTypeByKey";
                // The key parameter is left on the provider for RetrieveDocumentType to execute
                // and then reset.
                sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, DocumentTypeRecord.KeySize, key);

                // True or false comes from the procedure's return value; documentType stays null
                // if no row came back.
                return RetrieveDocumentType(out documentType);

            }

        }



        // <summary>
        // Gets a single DocumentType record
        // </summary>
        // <param name="documentType">the return value</param>
        // <returns>true if the document type is valid, false otherwise</returns>
        private static bool RetrieveDocumentType(out DocumentTypeRecord documentType)
        {

            try
            {
                // Assigned up front so the out value is null when the query returns no rows.
                documentType = null;

                SqlParameter result = null;

                lock (sDataProvider)
                {

                    result = sDataProvider.AddReturnValueParameter();

                    sDataProvider.ExecuteQuery();

                    // Only the first row is mapped; any further rows are ignored.
                    if (sDataProvider.DataReader.Read())
                    {

                        documentType = new DocumentTypeRecord();

                        documentType.Key = sDataProvider.ReadValue<int>("Key");
                        documentType.Name = sDataProvider.ReadValue<string>("Name");
                        documentType.FileExtension = sDataProvider.ReadValue<string>("FileExtension");
                        documentType.HttpContentType = sDataProvider.ReadValue<string>("HttpContentType");
                    }

                    // The return value is read only after EndQuery, since SqlClient sets it once
                    // the reader's results are finished.
                    sDataProvider.EndQuery();

                    // A return of 0 gives false, and any other value gives true.
                    return Convert.ToBoolean(result.Value);
                }

            }
            finally
            {
                // Also resets the command and key set by the public caller, which has no finally
                // block of its own.
                sDataProvider.ResetQuery();
            }
        }

        // <summary>
        // Returns a list of all document types matching the criteria
        // </summary>
        // <returns>a DocumentTypeRecordList</returns>
        private static DocumentTypeRecordList RetrieveMultipleDocumentTypes()
        {

            // Created before querying, so no rows give an empty list rather than null.
            DocumentTypeRecordList documentTypes = new DocumentTypeRecordList();

            try
            {

                lock (sDataProvider)
                {
                    sDataProvider.ExecuteQuery();

                    while (sDataProvider.DataReader.Read())
                    {
                        DocumentTypeRecord documentType = new DocumentTypeRecord();

                        documentType.Key = sDataProvider.ReadValue<int>("Key");
                        documentType.Name = sDataProvider.ReadValue<string>("Name");
                        documentType.FileExtension = sDataProvider.ReadValue<string>("FileExtension");
                        documentType.HttpContentType = sDataProvider.ReadValue<string>("HttpContentType");

                        documentTypes.Add(documentType);
                    }

                    return documentTypes;
                }

            }
            finally
            {
                // Runs after the return as well as on failure.
                sDataProvider.ResetQuery();
            }
        }

    }

}
