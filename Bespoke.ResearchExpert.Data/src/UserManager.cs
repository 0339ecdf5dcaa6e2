/*
 * Manages user rows through stored procedures run on one shared SqlDataProvider that Init stores.
 * Each public method locks the provider, names the procedure, adds parameters sized by
 * UserRecord's constants, executes, and resets the provider in a finally block, so commands never
 * overlap on it. Adds and updates send all six user fields, and deletes send only the key. Lookups
 * by key or username go through a single-row helper that returns the procedure's return value, and
 * LoadUser goes through a helper that reads every row. Init must be called before anything else.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
	[DataManager( "Init" )]
	public static class UserManager
	{
		/// <summary>
		/// Replaces the provider used by all methods; nothing here checks whether a command is
		/// still in progress on the old one.
		/// </summary>
		public static void Init( SqlDataProvider dataProvider )
		{
			sDataProvider = dataProvider;
		}

		public static void AddUser( UserRecord user )
		{
			Assert.ParamIsNotNull( sDataProvider );
			// Needed because the command is assembled across several calls on shared provider
			// state.
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "AddUser";
					sDataProvider.AddParameter( "@Username", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.UsernameSize, user.Username );
					sDataProvider.AddParameter( "@Password", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.PasswordSize, user.Password );
					// The bool is sent as a TinyInt: Convert.ToByte gives 1 for true and 0 for
					// false.
					sDataProvider.AddParameter( "@IsSiteAdministrator", SqlDbType.TinyInt, ParameterDirection.Input, UserRecord.IsSiteAdministratorSize, Convert.ToByte( user.IsSiteAdministrator ) );
					sDataProvider.AddParameter( "@FullName", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.FullNameSize, user.FullName );
					sDataProvider.AddParameter( "@EmailAddress", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.EmailAddressSize, user.EmailAddress );
					sDataProvider.AddParameter( "@Url", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.UrlSize, user.Url );
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();

					sDataProvider.ExecuteNonQuery();

					// The procedure's return value is stored as the new user's key. The cast
					// throws InvalidCastException if the returned value is not a boxed int.
					user.Key = (int)returnValueParameter.Value;
				}
				finally
				{
					// Always resets the provider, even when ExecuteNonQuery throws, before the
					// lock is released.
					sDataProvider.ResetQuery();
				}
			}
		}

		public static bool DeleteUser( UserRecord user )
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "DeleteUser";
					sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, user.Key );
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();

					sDataProvider.ExecuteNonQuery();

					// Nonzero maps to true and 0 to false, so a procedure that returns 0 for "no
					// such row" gives false here.
					return Convert.ToBoolean( returnValueParameter.Value );
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		public static UserRecordList LoadUser()
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "LoadUser";
				// ResetQuery for this command runs in the helper's finally block, so this method
				// needs none of its own.
				return RetrieveMultipleUsers();
			}
		}

		public static bool RetrieveUserByKey( int key, out UserRecord user)
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "RetrieveUserByKey";
				sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, key );
				// The helper takes the same lock again. Monitor locks are reentrant, so the same
				// thread passes straight through.
				return RetrieveUser( out user );
			}
		}

		public static bool RetrieveUserByUsername( string username, out UserRecord user)
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "RetrieveUserByUsername";
				sDataProvider.AddParameter( "@Username", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.UsernameSize, username );
				return RetrieveUser( out user );
			}
		}

		public static bool UpdateUser( UserRecord user )
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "UpdateUser";
					sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, user.Key );
					sDataProvider.AddParameter( "@Username", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.UsernameSize, user.Username );
					sDataProvider.AddParameter( "@Password", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.PasswordSize, user.Password );
					// Same byte encoding as in AddUser, so an administrator flag of true is sent
					// as 1.
					sDataProvider.AddParameter( "@IsSiteAdministrator", SqlDbType.TinyInt, ParameterDirection.Input, UserRecord.IsSiteAdministratorSize, Convert.ToByte( user.IsSiteAdministrator ) );
					sDataProvider.AddParameter( "@FullName", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.FullNameSize, user.FullName );
					sDataProvider.AddParameter( "@EmailAddress", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.EmailAddressSize, user.EmailAddress );
					sDataProvider.AddParameter( "@Url", SqlDbType.VarChar, ParameterDirection.Input, UserRecord.UrlSize, user.Url );
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();

					sDataProvider.ExecuteNonQuery();

					return Convert.ToBoolean( returnValueParameter.Value );
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		/// <summary>
		/// Expects CommandText and the lookup parameter to be set already. Only the first row is
		/// read, and the bool result is the procedure's return value, so callers should also check
		/// user for null.
		/// </summary>
		private static bool RetrieveUser( out UserRecord user)
		{
			try
			{
				// Set before anything else so the out parameter is assigned on every path, and so
				// it remains null when the query returns no rows.
				user = null;
				lock ( sDataProvider )
				{
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteQuery();
					if ( sDataProvider.DataReader.Read() )
					{
						user = new UserRecord();
						user.Key = sDataProvider.ReadValue<int>( "Key" );
						user.Username = sDataProvider.ReadValue<string>( "Username" );
						user.Password = sDataProvider.ReadValue<string>( "Password" );
						// Stored as a TinyInt when written, but read back through ReadValue<bool>.
						user.IsSiteAdministrator = sDataProvider.ReadValue<bool>( "IsSiteAdministrator" );
						user.FullName = sDataProvider.ReadValue<string>( "FullName" );
						user.EmailAddress = sDataProvider.ReadValue<string>( "EmailAddress" );
						user.Url = sDataProvider.ReadValue<string>( "Url" );
					}
					sDataProvider.EndQuery();

					// Read after EndQuery, because SqlClient sets return parameters only after the
					// reader has been closed.
					return Convert.ToBoolean( returnValueParameter.Value );
				}
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}

		/// <summary>
		/// Builds one UserRecord per row in reader order, and returns an empty list when there are
		/// no rows.
		/// </summary>
		private static UserRecordList RetrieveMultipleUsers()
		{
			UserRecordList retList = new UserRecordList();
			try
			{
				lock ( sDataProvider )
				{
					sDataProvider.ExecuteQuery();
					UserRecord user;
					while ( sDataProvider.DataReader.Read() )
					{
						user = new UserRecord();
						user.Key = sDataProvider.ReadValue<int>( "Key" );
						user.Username = sDataProvider.ReadValue<string>( "Username" );
						user.Password = sDataProvider.ReadValue<string>( "Password" );
						user.IsSiteAdministrator = sDataProvider.ReadValue<bool>( "IsSiteAdministrator" );
						user.FullName = sDataProvider.ReadValue<string>( "FullName" );
						user.EmailAddress = sDataProvider.ReadValue<string>( "EmailAddress" );
						user.Url = sDataProvider.ReadValue<string>( "Url" );
						retList.Add( user );
					}
					return retList;
				}
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}

		private static SqlDataProvider sDataProvider;
	}
}
