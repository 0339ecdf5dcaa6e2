/*
 * Sets up one shared SQL data provider for the data layer and caches lookup records that the rest
 * of the program reads by enum. Init builds the provider and hands it, by reflection, to every
 * type in this assembly marked with DataManagerAttribute. It then uses those managers to load the
 * role and document type rows and the "Unknown" author and publication source. Init must run
 * before any manager call or property read, and Shutdown or Dispose closes the persistent
 * connection afterwards.
 */
using Bespoke.Common;
using Bespoke.Common.Data;
using System.Collections.Generic;
using System.Reflection;
using System;
using System.Text;namespace Bespoke.ResearchExpert.Data
{
	public class Database : IDisposable
	{
		private static readonly string ConnectionString = @"Data Source=localhost\SQLEXPRESS;Initial Catalog=ResearchExpert;Integrated Security=True";

		private SqlDataProvider mDataProvider;
		/// <summary>
		/// Filled by Init with one entry per Role enum member, each matched by name to a loaded
		/// role row.
		/// </summary>
		private Dictionary<Role, RoleRecord> mRoles;
		private Dictionary<DocumentType, DocumentTypeRecord> mDocumentTypes;
		private AuthorRecord mUnknownAuthor;
		private PublicationSourceRecord mUnknownPublicationSource;

		#region Properties
		
		public Dictionary<Role, RoleRecord> Roles
		{
			get { return mRoles; }
		}

		public Dictionary<DocumentType, DocumentTypeRecord> DocumentTypes
		{
			get { return mDocumentTypes; }			
		}
		public AuthorRecord UnknownAuthor
		{
			get { return mUnknownAuthor; }
		}
		
		public PublicationSourceRecord UnknownPublicationSource
		{
			get { return mUnknownPublicationSource; }
		}

		#endregion

		#region Methods
		
		public void Init(bool openPersistentConnection)
		{
			mDataProvider = new SqlDataProvider(ConnectionString);

			if (openPersistentConnection)
			{
				mDataProvider.OpenPersistentConnection();
			}

			foreach (System.Type type in Assembly.GetExecutingAssembly().GetTypes())
			{
				// Only the first DataManagerAttribute is used; GetMethod finds only a public
				// method of that name, and a type with none is skipped without error.
				DataManagerAttribute[] attributeList = (DataManagerAttribute[])type.GetCustomAttributes(typeof(DataManagerAttribute), true);

				if (attributeList.Length > 0)
				{
					MethodInfo method = type.GetMethod(attributeList[0].InitMethod);
					
					if (method != null)
					{
						object[] paramList = new object[1];
						paramList[0] = mDataProvider;
					
						// Invoked with a null target, so the named method must be static and take
						// one SqlDataProvider, as DocumentManager.Init and KeywordManager.Init do;
						// every manager receives this same provider object.
						method.Invoke(null, paramList);
					}
				}
			}
			
			mRoles = new Dictionary<Role,RoleRecord>();
			// This must come after the loop above, since the managers can only load once they hold
			// the provider.
			RoleRecordList roleList = RoleManager.LoadRole();
			Role[] roleArray = (Role[])System.Enum.GetValues(typeof(Role));

			foreach (Role role in roleArray)
			{
				// Rows are found by the enum member's name as text, and a member with no matching
				// row is left out of the dictionary.
				int index = roleList.IndexOf(role.ToString());
			
				if (index != -1)
				{
					mRoles.Add(role, roleList[index]);
				}
			}
			// Passes false to the assertion when any enum member found no row, since the
			// dictionary then has fewer entries than the enum has members.
			Assert.IsTrue("mRoles.Count", mRoles.Count == roleArray.Length);
			
			mDocumentTypes = new Dictionary<DocumentType, DocumentTypeRecord>();
			DocumentTypeRecordList documentTypeList = DocumentTypeManager.LoadDocumentType();
			DocumentType[] documentTypeArray = (DocumentType[])System.Enum.GetValues(typeof(DocumentType));

			foreach (DocumentType documentType in documentTypeArray)
			{
				int index = documentTypeList.IndexOf(documentType.ToString());

				if (index != -1)
				{
					mDocumentTypes.Add(documentType, documentTypeList[index]);
				}
			}
			Assert.IsTrue("mDocumentTypes.Count", mDocumentTypes.Count == documentTypeArray.Length);

			// The out fields are filled by the retrieve calls inside these assertions, so
			// UnknownAuthor and UnknownPublicationSource depend on these lines running.
			Assert.IsTrue("Unknown Author", AuthorManager.RetrieveAuthorByFullName("Unknown", out mUnknownAuthor));
			Assert.IsTrue("Unknown PublicationSource", PublicationSourceManager.RetrievePublicationSourceByName("Unknown", out mUnknownPublicationSource));
		}
		
		public void Dispose()
		{
			Shutdown();
		}

		/// <summary>
		/// Requires Init to have created the provider first.
		/// </summary>
		public void Shutdown()
		{
			mDataProvider.ClosePersistentConnection();
		}		
		
		#endregion
	}
}
