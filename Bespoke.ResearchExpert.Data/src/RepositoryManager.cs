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
	public static class RepositoryManager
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
		public static void AddRepository(RepositoryRecord repository)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				try
				{
					SqlParameter creationDateParameter;
					SqlParameter returnValueParameter;

					sDataProvider.CommandText = "AddRepository";
sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, repository.UserKey);
					sDataProvider.AddParameter("@Name", SqlDbType.VarChar, ParameterDirection.Input, RepositoryRecord.NameSize, repository.Name);
					sDataProvider.AddParameter("@Description", SqlDbType.VarChar, ParameterDirection.Input, RepositoryRecord.DescriptionSize, repository.Description);
					creationDateParameter = sDataProvider.AddOutputParameter("@CreationDate", SqlDbType.DateTime, RepositoryRecord.CreationDateSize);
					returnValueParameter = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteNonQuery();
repository.Key = (int)returnValueParameter.Value;
repository.CreationDate = (DateTime)creationDateParameter.Value;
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
		public static bool DeleteRepository(RepositoryRecord repository)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				try
				{
					SqlParameter returnValueParameter;

					sDataProvider.CommandText = "DeleteRepository";
sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, repository.Key);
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
		/// Loads all records from the database.
		/// </summary>
		public static RepositoryRecordList LoadRepository()
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				sDataProvider.CommandText = "LoadRepository";
				return RetrieveMultipleRepositories();
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Loads all records by a foreign key from the database.
		/// </summary>
		public static RepositoryRecordList LoadRepositoryByUserKey(int userKey)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				sDataProvider.CommandText = "LoadRepositoryByUserKey";
sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, userKey);
				return RetrieveMultipleRepositories();
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Retrieves a specific record from the database.
		/// </summary>
		public static bool RetrieveRepositoryByKey(int key, out RepositoryRecord repository)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				sDataProvider.CommandText = "RetrieveRepositoryByKey";
				sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, key);
				return RetrieveRepository(out repository);
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Retrieves a specific record from the database.
		/// </summary>
		public static bool RetrieveRepositoryByName(int userKey, string name, out RepositoryRecord repository)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				sDataProvider.CommandText = "RetrieveRepositoryByName";
sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, userKey);
				sDataProvider.AddParameter("@Name", SqlDbType.VarChar, ParameterDirection.Input, RepositoryRecord.NameSize, name);
				return RetrieveRepository(out repository);
#if SerializeCalls
			}
#endif
		}

		/// <summary>
		/// Updates a record in the database.
		/// </summary>
		public static bool UpdateRepository(RepositoryRecord repository)
		{
			Bespoke.Common.Assert.ParamIsNotNull(sDataProvider);

#if SerializeCalls
			lock (sDataProvider)
			{
#endif
				try
				{
					SqlParameter returnValueParameter;

					sDataProvider.CommandText = "UpdateRepository";
sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, repository.Key);
					sDataProvider.AddParameter("@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, repository.UserKey);
					sDataProvider.AddParameter("@Name", SqlDbType.VarChar, ParameterDirection.Input, RepositoryRecord.NameSize, repository.Name);
					sDataProvider.AddParameter("@Description", SqlDbType.VarChar, ParameterDirection.Input, RepositoryRecord.DescriptionSize, repository.Description);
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
		/// Executes a query that returns a single record from
		/// the database.
		/// </summary>
		private static bool RetrieveRepository(out RepositoryRecord repository)
		{
			try
			{
				repository = null;
				SqlParameter returnValueParameter;

#if SerializeCalls
				lock (sDataProvider)
				{
#endif
					returnValueParameter = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteQuery();
					if (sDataProvider.DataReader.Read())
					{
						repository = new RepositoryRecord();
						repository.Key = sDataProvider.ReadValue<int>("Key");
						repository.UserKey = sDataProvider.ReadValue<int>("UserKey");
						repository.CreationDate = sDataProvider.ReadValue<DateTime>("CreationDate");
						repository.Name = sDataProvider.ReadValue<string>("Name");
						repository.Description = sDataProvider.ReadValue<string>("Description");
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
		private static RepositoryRecordList RetrieveMultipleRepositories()
		{
			RepositoryRecordList repositoryList = new RepositoryRecordList();
			try
			{
				RepositoryRecord repository;
#if SerializeCalls
				lock (sDataProvider)
				{
#endif
					sDataProvider.ExecuteQuery();
					while (sDataProvider.DataReader.Read())
					{
						repository = new RepositoryRecord();
						repository.Key = sDataProvider.ReadValue<int>("Key");
						repository.UserKey = sDataProvider.ReadValue<int>("UserKey");
						repository.CreationDate = sDataProvider.ReadValue<DateTime>("CreationDate");
						repository.Name = sDataProvider.ReadValue<string>("Name");
						repository.Description = sDataProvider.ReadValue<string>("Description");
						repositoryList.Add(repository);
					}
					return repositoryList;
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
