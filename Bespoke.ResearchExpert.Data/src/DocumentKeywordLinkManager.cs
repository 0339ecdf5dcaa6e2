#define SerializeCalls

using System;
using System.Data;
using System.Data.SqlClient;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
	/// <summary>
	/// Methods that provide a database abstraction layer to the
	/// application.
	/// </summary>
	[DataManagerAttribute("Init")]
	public static class DocumentKeywordLinkManager
	{
		/// <summary>
		/// Initializes the manager to operate on a specific database.
		/// </summary>
		public static void Init(SqlDataProvider dataProvider)
		{
			sDataProvider = dataProvider;
		}

		/// <summary>
		/// Adds a record to the database.
		/// </summary>
		public static void AddDocumentKeywordLink(DocumentKeywordLinkRecord dkl)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				try
				{
					sDataProvider.CommandText = "AddDocumentKeywordLink";
sDataProvider.AddParameter("@DocumentKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, dkl.DocumentKey);
					sDataProvider.AddParameter("@KeywordKey", SqlDbType.Int, ParameterDirection.Input, KeywordRecord.KeySize, dkl.KeywordKey);
					sDataProvider.ExecuteNonQuery();
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Adds a record to the database.
		/// </summary>
		public static void CreateDocumentKeywordLink(DocumentKeywordLinkRecord dkl)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				try
				{
					sDataProvider.CommandText = "CreateDocumentKeywordLink";
sDataProvider.AddParameter("@DocumentKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, dkl.DocumentKey);
					sDataProvider.AddParameter("@KeywordKey", SqlDbType.Int, ParameterDirection.Input, KeywordRecord.KeySize, dkl.KeywordKey);
					sDataProvider.ExecuteNonQuery();
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Deletes a record from the database.
		/// </summary>
		public static bool DeleteDocumentKeywordLink(DocumentKeywordLinkRecord dkl)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				try
				{
					SqlParameter returnValueParameter;

					sDataProvider.CommandText = "DeleteDocumentKeywordLink";
sDataProvider.AddParameter("@DocumentKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, dkl.DocumentKey);
					sDataProvider.AddParameter("@KeywordKey", SqlDbType.Int, ParameterDirection.Input, KeywordRecord.KeySize, dkl.KeywordKey);
					returnValueParameter = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteNonQuery();
					return Convert.ToBoolean(returnValueParameter.Value);
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Loads all records by a foreign key from the database.
		/// </summary>
		public static DocumentKeywordLinkRecordList LoadDocumentKeywordLinkByDocumentKey(int documentKey)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				sDataProvider.CommandText = "LoadDocumentKeywordLinkByDocumentKey";
sDataProvider.AddParameter("@DocumentKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, documentKey);
				return RetrieveMultipleDocumentKeywordLinkRecords();
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Loads all records by a foreign key from the database.
		/// </summary>
		public static DocumentKeywordLinkRecordList LoadDocumentKeywordLinkByKeywordKey(int keywordKey)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				sDataProvider.CommandText = "LoadDocumentKeywordLinkByKeywordKey";
sDataProvider.AddParameter("@KeywordKey", SqlDbType.Int, ParameterDirection.Input, KeywordRecord.KeySize, keywordKey);
				return RetrieveMultipleDocumentKeywordLinkRecords();
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Retrieves a specific record from the database.
		/// </summary>
		public static bool RetrieveDocumentKeywordLinkByKey(int documentKey, int keywordKey, out DocumentKeywordLinkRecord dkl)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				sDataProvider.CommandText = "RetrieveDocumentKeywordLinkByKey";
				sDataProvider.AddParameter("@DocumentKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, documentKey);
				sDataProvider.AddParameter("@KeywordKey", SqlDbType.Int, ParameterDirection.Input, KeywordRecord.KeySize, keywordKey);
				return RetrieveDocumentKeywordLink(out dkl);
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Executes a query that returns a single record from
		/// the database.
		/// </summary>
		private static bool RetrieveDocumentKeywordLink(out DocumentKeywordLinkRecord dkl)
		{
			try
			{
				dkl = null;
				SqlParameter returnValueParameter;

#if SerializeCalls
				lock (sDataProvider)
				{
#endif
					returnValueParameter = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteQuery();
					if (sDataProvider.DataReader.Read())
					{
						dkl = new DocumentKeywordLinkRecord();
						dkl.DocumentKey = sDataProvider.ReadValue<int>("DocumentKey");
						dkl.KeywordKey = sDataProvider.ReadValue<int>("KeywordKey");
					}
					sDataProvider.EndQuery();
					return Convert.ToBoolean(returnValueParameter.Value);
#if SerializeCalls
				}
#endif
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}

		/// <summary>
		/// Executes a query that returns multiple records from
		/// the database.
		/// </summary>
		private static DocumentKeywordLinkRecordList RetrieveMultipleDocumentKeywordLinkRecords()
		{
			DocumentKeywordLinkRecordList dklList = new DocumentKeywordLinkRecordList();
			try
			{
				DocumentKeywordLinkRecord dkl;
#if SerializeCalls
				lock (sDataProvider)
				{
#endif
					sDataProvider.ExecuteQuery();
					while (sDataProvider.DataReader.Read())
					{
						dkl = new DocumentKeywordLinkRecord();
						dkl.DocumentKey = sDataProvider.ReadValue<int>("DocumentKey");
						dkl.KeywordKey = sDataProvider.ReadValue<int>("KeywordKey");
						dklList.Add(dkl);
					}
					return dklList;
#if SerializeCalls
				}
#endif
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}

		private static SqlDataProvider sDataProvider;
	}
}
