/*
 * Reads and writes group records, each a key, a user key and a name, through stored procedures
 * named after each method. All of them go through one SqlDataProvider that Init stores in a static
 * field, and Init has to run first because every other method asserts the provider is set. Each
 * public method locks the provider, sets CommandText and parameters on it, and executes. The
 * provider carries that command's state until ResetQuery clears it in a finally, so the lock
 * serializes calls and each one starts from an empty command. Single-row reads go through
 * RetrieveGroup and list reads through RetrieveMultipleGroups.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
	[DataManager( "Init" )]
	public static class GroupManager
	{
		/// <summary>
		/// Stores the provider shared by every method here. Calling Init again replaces it for all
		/// later calls.
		/// </summary>
		public static void Init( SqlDataProvider dataProvider )
		{
			sDataProvider = dataProvider;
		}

		public static void AddGroup( GroupRecord group )
		{
			Assert.ParamIsNotNull( sDataProvider );
			// The lock keeps another thread from adding parameters to, or resetting, the shared
			// provider while this command is built and run.
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "AddGroup";
					sDataProvider.AddParameter( "@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, group.UserKey );
					sDataProvider.AddParameter( "@Name", SqlDbType.VarChar, ParameterDirection.Input, GroupRecord.NameSize, group.Name );
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();

					sDataProvider.ExecuteNonQuery();

					// The procedure's return value becomes the new group's key, replacing the Key
					// the record came in with.
					group.Key = (int)returnValueParameter.Value;
				}
				finally
				{
					// ResetQuery runs even if execution throws, so a failed call does not leave
					// its parameters on the provider for the next one.
					sDataProvider.ResetQuery();
				}
			}
		}

		public static bool DeleteGroup( GroupRecord group )
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "DeleteGroup";
					sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, group.Key );
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();

					sDataProvider.ExecuteNonQuery();

					// Convert.ToBoolean turns the procedure's integer return value into the
					// result: zero gives false, any other number true.
					return Convert.ToBoolean( returnValueParameter.Value );
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		public static GroupRecordList LoadGroup()
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "LoadGroup";
				// No try is needed here because the helper resets the provider in its own finally.
				// Its lock on the same object is simply re-entered by this thread, as C# locks are
				// re-entrant.
				return RetrieveMultipleGroups();
			}
		}

		public static GroupRecordList LoadGroupByUserKey( int userKey)
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "LoadGroupByUserKey";
				sDataProvider.AddParameter( "@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, userKey );
				return RetrieveMultipleGroups();
			}
		}

		public static bool RetrieveGroupByKey( int key, out GroupRecord group)
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "RetrieveGroupByKey";
				sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, key );
				// Only the input parameters are added here; RetrieveGroup adds the return-value
				// parameter and runs the command.
				return RetrieveGroup( out group );
			}
		}

		public static bool RetrieveGroupByName( int userKey, string name, out GroupRecord group)
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "RetrieveGroupByName";
				sDataProvider.AddParameter( "@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, userKey );
				sDataProvider.AddParameter( "@Name", SqlDbType.VarChar, ParameterDirection.Input, GroupRecord.NameSize, name );
				return RetrieveGroup( out group );
			}
		}

		public static bool UpdateGroup( GroupRecord group )
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "UpdateGroup";
					sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, GroupRecord.KeySize, group.Key );
					sDataProvider.AddParameter( "@UserKey", SqlDbType.Int, ParameterDirection.Input, UserRecord.KeySize, group.UserKey );
					sDataProvider.AddParameter( "@Name", SqlDbType.VarChar, ParameterDirection.Input, GroupRecord.NameSize, group.Name );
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
		/// Runs the command the caller has already set up. The result is the procedure's return
		/// value, not whether a row came back, and group stays null when no row is read.
		/// </summary>
		private static bool RetrieveGroup( out GroupRecord group)
		{
			try
			{
				group = null;
				lock ( sDataProvider )
				{
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteQuery();
					if ( sDataProvider.DataReader.Read() )
					{
						group = new GroupRecord();
						group.Key = sDataProvider.ReadValue<int>( "Key" );
						group.UserKey = sDataProvider.ReadValue<int>( "UserKey" );
						group.Name = sDataProvider.ReadValue<string>( "Name" );
					}
					// EndQuery comes before reading the return value, because SqlClient fills a
					// command's return parameter only after its data reader is closed.
					sDataProvider.EndQuery();

					return Convert.ToBoolean( returnValueParameter.Value );
				}
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}

		/// <summary>
		/// Reads every row into a new list, so no rows gives an empty list rather than null. No
		/// return value is requested for list queries.
		/// </summary>
		private static GroupRecordList RetrieveMultipleGroups()
		{
			GroupRecordList retList = new GroupRecordList();
			try
			{
				lock ( sDataProvider )
				{
					sDataProvider.ExecuteQuery();
					GroupRecord group;
					while ( sDataProvider.DataReader.Read() )
					{
						group = new GroupRecord();
						group.Key = sDataProvider.ReadValue<int>( "Key" );
						group.UserKey = sDataProvider.ReadValue<int>( "UserKey" );
						group.Name = sDataProvider.ReadValue<string>( "Name" );
						retList.Add( group );
					}
					return retList;
				}
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}

		/// <summary>
		/// Null until Init is called. It is shared by all methods and serves as their lock object.
		/// </summary>
		private static SqlDataProvider sDataProvider;
	}

}
