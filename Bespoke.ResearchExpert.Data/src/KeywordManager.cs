/*
 * Stores and looks up keyword rows, each a key and a word, through stored procedures on the
 * SqlDataProvider that Database.Init passes to Init through the DataManager attribute. Every
 * public call locks the shared provider, sets the procedure name and parameters, executes, and
 * clears the query in a finally block. Lookups by key and by word share one single-row helper, and
 * LoadKeyword uses a helper that collects every returned row.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
	[DataManager("Init")]
	public static class KeywordManager
	{
		#region Fields

		/// <summary>
		/// Null until Init runs; other managers given this same provider lock the same object.
		/// </summary>
		private static SqlDataProvider sDataProvider;

		#endregion

		#region Methods

		public static void Init(SqlDataProvider dataProvider)
		{
			sDataProvider = dataProvider;
		}

		/// <summary>
		/// The procedure's return value is taken as the new key and stored on the passed record.
		/// </summary>
		public static void AddKeyword(KeywordRecord keyword)
		{			
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				try
				{
					sDataProvider.CommandText = "AddKeyword";
					sDataProvider.AddParameter("@Word", SqlDbType.VarChar, ParameterDirection.Input, KeywordRecord.WordSize, keyword.Word);
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteNonQuery();

					// Unboxed directly to int, so the procedure must return an integer.
					keyword.Key = (int)returnValue.Value;
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		/// <summary>
		/// Same parameter and key handling as AddKeyword, but it runs the separate CreateKeyword
		/// procedure.
		/// </summary>
		public static void CreateKeyword(KeywordRecord keyword)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				try
				{
					sDataProvider.CommandText = "CreateKeyword";
					sDataProvider.AddParameter("@Word", SqlDbType.VarChar, ParameterDirection.Input, KeywordRecord.WordSize, keyword.Word);
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteNonQuery();

					keyword.Key = (int)returnValue.Value;
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		public static bool DeleteKeyword(KeywordRecord keyword)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				try
				{
					sDataProvider.CommandText = "DeleteKeyword";
					sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, keyword.Key);
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();							
					sDataProvider.ExecuteNonQuery();

					// A return value of 0 gives false and any other integer gives true.
					return Convert.ToBoolean(returnValue.Value);			
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		public static KeywordRecordList LoadKeyword()
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				sDataProvider.CommandText = "LoadKeyword";
				// RetrieveMultipleKeywords executes this command and resets it, so no try/finally
				// is needed here.
				return RetrieveMultipleKeywords();
			}
		}

		public static bool RetrieveKeywordByKey(
			int			key,
			out KeywordRecord 	keyword)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				sDataProvider.CommandText = "RetrieveKeywordByKey";
				sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, KeywordRecord.KeySize, key);
				return RetrieveKeyword(out keyword);
			}
		}     

		/// <summary>
		/// The word is sent as VarChar limited to KeywordRecord.WordSize.
		/// </summary>
		public static bool RetrieveKeywordByWord(
			string			word,
			out KeywordRecord 	keyword)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				sDataProvider.CommandText = "RetrieveKeywordByWord";
				sDataProvider.AddParameter("@Word", SqlDbType.VarChar, ParameterDirection.Input, KeywordRecord.WordSize, word);
				return RetrieveKeyword(out keyword);
			}
		}     

		public static bool UpdateKeyword(KeywordRecord keyword)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				try
				{
					sDataProvider.CommandText = "UpdateKeyword";
					sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, KeywordRecord.KeySize, keyword.Key);
					sDataProvider.AddParameter("@Word", SqlDbType.VarChar, ParameterDirection.Input, KeywordRecord.WordSize, keyword.Word);
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();							
					sDataProvider.ExecuteNonQuery();

					// The bool is the procedure's return value, 0 meaning false.
					return Convert.ToBoolean(returnValue.Value);			
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		/// <summary>
		/// Reads at most one row, after the caller has set CommandText and parameters. The bool is
		/// the return value, read after EndQuery because SqlClient fills return parameters only
		/// once the reader is closed.
		/// </summary>
		private static bool RetrieveKeyword(out KeywordRecord keyword)
		{
			try
			{
				// Set first so keyword stays null when no row comes back.
				keyword = null;

				lock (sDataProvider)
				{
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteQuery();

					if (sDataProvider.DataReader.Read())
					{
						keyword = new KeywordRecord();

						keyword.Key = sDataProvider.ReadValue<int>("Key");
						keyword.Word = sDataProvider.ReadValue<string>("Word");
					}

					sDataProvider.EndQuery();
					return Convert.ToBoolean(returnValue.Value);
				}
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}

		/// <summary>
		/// Collects every returned row into a new list; no rows gives an empty list rather than
		/// null.
		/// </summary>
		private static KeywordRecordList RetrieveMultipleKeywords()
		{			
			KeywordRecordList keywordList = new KeywordRecordList();

			try
			{
				lock (sDataProvider)
				{
					sDataProvider.ExecuteQuery();

					KeywordRecord keyword;
					while (sDataProvider.DataReader.Read())
					{
						keyword = new KeywordRecord();

						keyword.Key = sDataProvider.ReadValue<int>("Key");
						keyword.Word = sDataProvider.ReadValue<string>("Word");

						keywordList.Add(keyword);
					}

					return keywordList;
				}
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}
				
		#endregion
	}
}
