/*
 * Reads and writes publication source rows by running named stored procedures through one
 * SqlDataProvider, which Init stores and every method shares. Each public method locks that
 * provider, sets CommandText, adds its parameters, executes, and then calls ResetQuery in a
 * finally block, so only one command is built on the provider at a time. Two private helpers turn
 * result rows into PublicationSourceRecord objects: one reads a single row and returns the
 * procedure's return value, and the other collects every row. Init must run before any other call.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
	[DataManager( "Init" )]
	public static class PublicationSourceManager
	{
		/// <summary>
		/// Every later call uses this provider, and calling Init again replaces it for all methods.
		/// </summary>
		public static void Init( SqlDataProvider dataProvider )
		{
			sDataProvider = dataProvider;
		}

		public static void AddPublicationSource( PublicationSourceRecord publicationSource )
		{
			Assert.ParamIsNotNull( sDataProvider );
			// The provider's CommandText and parameter list are built up step by step, so two
			// threads building commands at once would mix their parameters without this lock.
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "AddPublicationSource";
					sDataProvider.AddParameter( "@Name", SqlDbType.VarChar, ParameterDirection.Input, PublicationSourceRecord.NameSize, publicationSource.Name );
					sDataProvider.AddParameter( "@TypeKey", SqlDbType.Int, ParameterDirection.Input, PublicationSourceTypeRecord.KeySize, publicationSource.TypeKey );
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();

					sDataProvider.ExecuteNonQuery();

					// The procedure's return value becomes the record's new key and is written
					// back into the object the caller passed. The unboxing cast throws if the
					// value is not an int, for example DBNull.
					publicationSource.Key = (int)returnValueParameter.Value;
				}
				finally
				{
					// Runs after success and after an exception alike, so a failed command still
					// resets the provider before the lock is released.
					sDataProvider.ResetQuery();
				}
			}
		}

		public static bool DeletePublicationSource( PublicationSourceRecord publicationSource )
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "DeletePublicationSource";
					sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, publicationSource.Key );
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();

					sDataProvider.ExecuteNonQuery();

					// Convert.ToBoolean turns any nonzero return value into true and 0 into false;
					// for example, 1 gives true.
					return Convert.ToBoolean( returnValueParameter.Value );
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		public static PublicationSourceRecordList LoadPublicationSource()
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				// There is no try/finally here because the helper's own finally block calls
				// ResetQuery after the query.
				sDataProvider.CommandText = "LoadPublicationSource";
				return RetrieveMultiplePublicationSources();
			}
		}

		public static PublicationSourceRecordList LoadPublicationSourceByTypeKey( int typeKey)
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "LoadPublicationSourceByTypeKey";
				sDataProvider.AddParameter( "@TypeKey", SqlDbType.Int, ParameterDirection.Input, PublicationSourceTypeRecord.KeySize, typeKey );
				return RetrieveMultiplePublicationSources();
			}
		}

		public static bool RetrievePublicationSourceByKey( int key, out PublicationSourceRecord publicationSource)
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "RetrievePublicationSourceByKey";
				sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, PublicationSourceRecord.KeySize, key );
				// The helper locks the same provider again. C# locks are reentrant, so this nested
				// lock on the same thread does not block.
				return RetrievePublicationSource( out publicationSource );
			}
		}

		public static bool RetrievePublicationSourceByName( string name, out PublicationSourceRecord publicationSource)
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				sDataProvider.CommandText = "RetrievePublicationSourceByName";
				sDataProvider.AddParameter( "@Name", SqlDbType.VarChar, ParameterDirection.Input, PublicationSourceRecord.NameSize, name );
				return RetrievePublicationSource( out publicationSource );
			}
		}

		public static bool UpdatePublicationSource( PublicationSourceRecord publicationSource )
		{
			Assert.ParamIsNotNull( sDataProvider );
			lock ( sDataProvider )
			{
				try
				{
					sDataProvider.CommandText = "UpdatePublicationSource";
					sDataProvider.AddParameter( "@Key", SqlDbType.Int, ParameterDirection.Input, PublicationSourceRecord.KeySize, publicationSource.Key );
					sDataProvider.AddParameter( "@Name", SqlDbType.VarChar, ParameterDirection.Input, PublicationSourceRecord.NameSize, publicationSource.Name );
					sDataProvider.AddParameter( "@TypeKey", SqlDbType.Int, ParameterDirection.Input, PublicationSourceTypeRecord.KeySize, publicationSource.TypeKey );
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
		/// Runs the command the caller has already prepared and reads only its first row. The
		/// result is the procedure's return value, not whether a row was found, so
		/// publicationSource can be null even when true is returned.
		/// </summary>
		private static bool RetrievePublicationSource( out PublicationSourceRecord publicationSource)
		{
			try
			{
				// Assigned first so the out parameter is set on every path and stays null when no
				// row comes back.
				publicationSource = null;
				lock ( sDataProvider )
				{
					SqlParameter returnValueParameter = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteQuery();
					if ( sDataProvider.DataReader.Read() )
					{
						publicationSource = new PublicationSourceRecord();
						publicationSource.Key = sDataProvider.ReadValue<int>( "Key" );
						publicationSource.Name = sDataProvider.ReadValue<string>( "Name" );
						publicationSource.TypeKey = sDataProvider.ReadValue<int>( "TypeKey" );
					}
					sDataProvider.EndQuery();

					// Read last, after EndQuery. SqlClient fills in return parameters only once
					// the data reader is closed.
					return Convert.ToBoolean( returnValueParameter.Value );
				}
			}
			finally
			{
				sDataProvider.ResetQuery();
			}
		}

		/// <summary>
		/// Adds rows in reader order, so an empty result gives an empty list, not null. Unlike the
		/// single-row helper, it adds no return value parameter.
		/// </summary>
		private static PublicationSourceRecordList RetrieveMultiplePublicationSources()
		{
			PublicationSourceRecordList retList = new PublicationSourceRecordList();
			try
			{
				lock ( sDataProvider )
				{
					sDataProvider.ExecuteQuery();
					PublicationSourceRecord publicationSource;
					while ( sDataProvider.DataReader.Read() )
					{
						publicationSource = new PublicationSourceRecord();
						publicationSource.Key = sDataProvider.ReadValue<int>( "Key" );
						publicationSource.Name = sDataProvider.ReadValue<string>( "Name" );
						publicationSource.TypeKey = sDataProvider.ReadValue<int>( "TypeKey" );
						retList.Add( publicationSource );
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
