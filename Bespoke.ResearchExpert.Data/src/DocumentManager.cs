/*
 * Reads and writes document rows through stored procedures on a SqlDataProvider that Database.Init
 * hands over through the Init method named in the DataManager attribute. Each public method locks
 * the provider, sets the procedure name and parameters, runs it and resets the query state in a
 * finally block, so the next call starts with no leftover parameters. The same provider object is
 * shared with other managers, so the lock also serialises their calls. Single-row and multi-row
 * reads go through two private helpers that execute the prepared command and map each row's
 * columns onto a DocumentRecord.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
	[DataManager("Init")]
	public static class DocumentManager
	{
		#region Fields

		/// <summary>
		/// Null until Init runs; every public method asserts it is set before use.
		/// </summary>
		private static SqlDataProvider sDataProvider;

		#endregion

		#region Methods

		public static void Init(SqlDataProvider dataProvider)
		{
			sDataProvider = dataProvider;
		}

		public static void AddDocument(DocumentRecord document)
		{			
			Assert.ParamIsNotNull(sDataProvider);
			// Holding the provider's lock keeps another thread from changing CommandText or the
			// parameters between setting them and executing.
			lock (sDataProvider)
			{
				try
				{
					sDataProvider.CommandText = "AddDocument";
					sDataProvider.AddParameter("@DocumentTypeKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, document.DocumentTypeKey);
					sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, document.RepositoryKey);
					sDataProvider.AddParameter("@Title", SqlDbType.VarChar, ParameterDirection.Input, DocumentRecord.TitleSize, document.Title);
					sDataProvider.AddParameter("@AuthorKey", SqlDbType.Int, ParameterDirection.Input, AuthorRecord.KeySize, document.AuthorKey);
					sDataProvider.AddParameter("@PublicationSourceKey", SqlDbType.Int, ParameterDirection.Input, PublicationSourceRecord.KeySize, document.PublicationSourceKey);
					sDataProvider.AddParameter("@PublicationDate", SqlDbType.DateTime, ParameterDirection.Input, DocumentRecord.PublicationDateSize, document.PublicationDate);
					sDataProvider.AddParameter("@Abstract", SqlDbType.Text, ParameterDirection.Input, DocumentRecord.AbstractSize, document.Abstract);
					sDataProvider.AddParameter("@FileName", SqlDbType.VarChar, ParameterDirection.Input, DocumentRecord.FileNameSize, document.FileName);
					// The whole Data byte array travels as an Image parameter in the same command
					// as the metadata.
					sDataProvider.AddParameter("@Data", SqlDbType.Image, ParameterDirection.Input, DocumentRecord.DataSize, document.Data);
					// The procedure's return value carries the new document's key.
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteNonQuery();

					// Unboxed directly to int, so the procedure must return an integer; the key is
					// written back onto the caller's record.
					document.Key = (int)returnValue.Value;
				}
				finally
				{
					// Runs even when execution throws, clearing the parameters so they do not
					// carry into the next command.
					sDataProvider.ResetQuery();
				}
			}
		}

		public static bool DeleteDocument(DocumentRecord document)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				try
				{
					sDataProvider.CommandText = "DeleteDocument";
					// Only the key is needed to delete; this overload passes no size.
					sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, document.Key);
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();							
					sDataProvider.ExecuteNonQuery();

					// Convert.ToBoolean turns a return value of 0 into false and any other
					// integer, such as 1, into true.
					return Convert.ToBoolean(returnValue.Value);			
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		public static int GetDocumentCount(int repositoryKey)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				try
				{
					sDataProvider.CommandText = "GetDocumentCount";
					sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, repositoryKey);
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();							
					// The count arrives as the procedure's return value rather than as a result
					// set, so ExecuteNonQuery is enough.
					sDataProvider.ExecuteNonQuery();

					return (int)returnValue.Value;				
				}
				finally
				{
					sDataProvider.ResetQuery();
				}
			}
		}

		/// <summary>
		/// Returns every document of one repository, each carrying its full Data bytes.
		/// </summary>
		public static DocumentRecordList LoadDocument(int repositoryKey)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				// RetrieveMultipleDocuments executes the command prepared here and resets it in
				// its own finally block.
				sDataProvider.CommandText = "LoadDocument";
				sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, repositoryKey);
				return RetrieveMultipleDocuments();
			}
		}

		public static DocumentRecordList LoadDocumentByDocumentTypeKey(int repositoryKey, int documentTypeKey)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				sDataProvider.CommandText = "LoadDocumentByDocumentTypeKey";
				sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, repositoryKey);
				sDataProvider.AddParameter("@DocumentTypeKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, documentTypeKey);
				return RetrieveMultipleDocuments();
			}
		}

		public static DocumentRecordList LoadDocumentByAuthorKey(int repositoryKey, int authorKey)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				sDataProvider.CommandText = "LoadDocumentByAuthorKey";
				sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, repositoryKey);
				sDataProvider.AddParameter("@AuthorKey", SqlDbType.Int, ParameterDirection.Input, AuthorRecord.KeySize, authorKey);
				return RetrieveMultipleDocuments();
			}
		}

		public static DocumentRecordList LoadDocumentByPublicationSourceKey(int repositoryKey, int publicationSourceKey)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				sDataProvider.CommandText = "LoadDocumentByPublicationSourceKey";
				sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, repositoryKey);
				sDataProvider.AddParameter("@PublicationSourceKey", SqlDbType.Int, ParameterDirection.Input, PublicationSourceRecord.KeySize, publicationSourceKey);
				return RetrieveMultipleDocuments();
			}
		}
		
		/// <summary>
		/// The bool comes from the procedure's return value; document is null when no row comes
		/// back.
		/// </summary>
		public static bool RetrieveDocumentByKey(
			int			key,
			out DocumentRecord 	document)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				sDataProvider.CommandText = "RetrieveDocumentByKey";
				sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, key);
				return RetrieveDocument(out document);
			}
		}
		
		public static bool UpdateDocument(DocumentRecord document)
		{
			Assert.ParamIsNotNull(sDataProvider);

			lock (sDataProvider)
			{
				try
				{
					// Sends every field, including the full Data bytes, not only the ones that
					// changed.
					sDataProvider.CommandText = "UpdateDocument";
					sDataProvider.AddParameter("@Key", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, document.Key);
					sDataProvider.AddParameter("@DocumentTypeKey", SqlDbType.Int, ParameterDirection.Input, DocumentRecord.KeySize, document.DocumentTypeKey);
					sDataProvider.AddParameter("@RepositoryKey", SqlDbType.Int, ParameterDirection.Input, RepositoryRecord.KeySize, document.RepositoryKey);
					sDataProvider.AddParameter("@Title", SqlDbType.VarChar, ParameterDirection.Input, DocumentRecord.TitleSize, document.Title);
					sDataProvider.AddParameter("@AuthorKey", SqlDbType.Int, ParameterDirection.Input, AuthorRecord.KeySize, document.AuthorKey);
					sDataProvider.AddParameter("@PublicationSourceKey", SqlDbType.Int, ParameterDirection.Input, PublicationSourceRecord.KeySize, document.PublicationSourceKey);
					sDataProvider.AddParameter("@PublicationDate", SqlDbType.DateTime, ParameterDirection.Input, DocumentRecord.PublicationDateSize, document.PublicationDate);
					sDataProvider.AddParameter("@Abstract", SqlDbType.Text, ParameterDirection.Input, DocumentRecord.AbstractSize, document.Abstract);
					sDataProvider.AddParameter("@FileName", SqlDbType.VarChar, ParameterDirection.Input, DocumentRecord.FileNameSize, document.FileName);
					sDataProvider.AddParameter("@Data", SqlDbType.Image, ParameterDirection.Input, DocumentRecord.DataSize, document.Data);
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
	
		/// <summary>
		/// Expects the caller to have set CommandText and the input parameters already; only the
		/// return value parameter is added here.
		/// </summary>
		private static bool RetrieveDocument(out DocumentRecord document)
		{
			try
			{
				// Assigned first so the out parameter holds null when no row is read.
				document = null;

				lock (sDataProvider)
				{	
					SqlParameter returnValue = sDataProvider.AddReturnValueParameter();
					sDataProvider.ExecuteQuery();

					// Only the first row is read; any further rows are ignored.
					if (sDataProvider.DataReader.Read())
					{
						document = new DocumentRecord();

						document.Key = sDataProvider.ReadValue<int>("Key");
						document.DocumentTypeKey = sDataProvider.ReadValue<int>("DocumentTypeKey");
						document.RepositoryKey = sDataProvider.ReadValue<int>("RepositoryKey");
						document.Title = sDataProvider.ReadValue<string>("Title");
						document.AuthorKey = sDataProvider.ReadValue<int>("AuthorKey");
						document.PublicationSourceKey = sDataProvider.ReadValue<int>("PublicationSourceKey");
						document.PublicationDate = sDataProvider.ReadValue<DateTime>("PublicationDate");
						document.Abstract = sDataProvider.ReadValue<string>("Abstract");
						document.FileName = sDataProvider.ReadValue<string>("FileName");
						document.Data = sDataProvider.ReadValue<byte[]>("Data");
					}

					// EndQuery comes before the return value is read, since SqlClient fills return
					// parameters only after the data reader is closed.
					sDataProvider.EndQuery();
					// The result depends on the return value alone, so the bool and a null
					// document are separate signals for the caller.
					return Convert.ToBoolean(returnValue.Value);
				}
			}
			finally
			{
				// Resets whether or not a row was found, clearing the parameters set by the
				// calling method.
				sDataProvider.ResetQuery();
			}
		}

		/// <summary>
		/// Runs the prepared command and builds one DocumentRecord per row; an empty result gives
		/// an empty list, never null.
		/// </summary>
		private static DocumentRecordList RetrieveMultipleDocuments()
		{			
			DocumentRecordList documentList = new DocumentRecordList();

			try
			{
				// Monitor locks are reentrant, so taking the lock again inside the caller's lock
				// on the same thread does not block.
				lock (sDataProvider)
				{
					sDataProvider.ExecuteQuery();

					DocumentRecord document;
					while (sDataProvider.DataReader.Read())
					{
						document = new DocumentRecord();

						// Columns are read by name, so the procedures must return columns named
						// exactly as here.
						document.Key = sDataProvider.ReadValue<int>("Key");
						document.DocumentTypeKey = sDataProvider.ReadValue<int>("DocumentTypeKey");
						document.RepositoryKey = sDataProvider.ReadValue<int>("RepositoryKey");
						document.Title = sDataProvider.ReadValue<string>("Title");
						document.AuthorKey = sDataProvider.ReadValue<int>("AuthorKey");
						document.PublicationSourceKey = sDataProvider.ReadValue<int>("PublicationSourceKey");
						document.PublicationDate = sDataProvider.ReadValue<DateTime>("PublicationDate");
						document.Abstract = sDataProvider.ReadValue<string>("Abstract");
						document.FileName = sDataProvider.ReadValue<string>("FileName");
						document.Data = sDataProvider.ReadValue<byte[]>("Data");

						documentList.Add(document);
					}

					return documentList;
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
