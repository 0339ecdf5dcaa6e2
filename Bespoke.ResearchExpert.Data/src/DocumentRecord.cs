/*
 * Holds one document row in memory: its key, the keys of its type, repository, author and
 * publication source, plus title, date, abstract, file name and file bytes. The static size fields
 * give the parameter sizes DocumentManager passes for each column. Equality is delegated to
 * RecordUtility, and DocumentRecordList is the list type DocumentManager returns.
 */
using System;


namespace Bespoke.ResearchExpert.Data
{
public class DocumentRecord
	{
		#region Constants

		/// <summary>
		/// Byte size of an int key; DocumentManager also uses it for the document type key
		/// parameter.
		/// </summary>
		public static readonly int KeySize = 4;
		public static readonly int TitleSize = 255;
		public static readonly int PublicationDateSize = 4;
		public static readonly int DescriptionSize = 255;
		/// <summary>
		/// The largest int value, used as the size of the Text abstract and Image data parameters.
		/// </summary>
		public static readonly int AbstractSize = Int32.MaxValue;
		public static readonly int FileNameSize = 255;
		public static readonly int DataSize = Int32.MaxValue;

		#endregion

		#region Fields
		/// <summary>
		/// Zero until set; AddDocument writes the key returned by the database here.
		/// </summary>
		private int mKey;
		private int mDocumentTypeKey;
		private int mRepositoryKey;
		private string mTitle;
		private int mAuthorKey;
		private int mPublicationSourceKey;
		private DateTime mPublicationDate;		
		private string mAbstract;
		private string mFileName;
		private byte[] mData;

		#endregion

		#region Constructors

		public DocumentRecord() {}

		public DocumentRecord(
			int		key,
			int		documentTypeKey,
			int		repositoryKey,
			string		title,
			int		authorKey,
			int		publicationSourceKey,
			DateTime	publicationDate,
			string		abstractData,
			string		fileName,
			byte[]		data)
		{
			mKey = key;
			mDocumentTypeKey = documentTypeKey;
			mRepositoryKey = repositoryKey;
			mTitle = title;
			mAuthorKey = authorKey;
			mPublicationSourceKey = publicationSourceKey;
			mPublicationDate = publicationDate;
			mAbstract = abstractData;
			mFileName = fileName;
			mData = data;
		}

		#endregion

		#region Properties

		public int Key
		{
			get { return mKey; }
			set { mKey = value; }
		}
		
		public int DocumentTypeKey
		{
			get { return mDocumentTypeKey; }
			set { mDocumentTypeKey = value; }
		}
		public int RepositoryKey
		{
			get { return mRepositoryKey; }
			set { mRepositoryKey = value; }
		}
		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}
		public int AuthorKey
		{
			get { return mAuthorKey; }
			set { mAuthorKey = value; }
		}
		public int PublicationSourceKey
		{
			get { return mPublicationSourceKey; }
			set { mPublicationSourceKey = value; }
		}
		public DateTime PublicationDate
		{
			get { return mPublicationDate; }
			set { mPublicationDate = value; }
		}
		public string Abstract
		{
			get { return mAbstract; }
			set { mAbstract = value; }
		}
		public string FileName
		{
			get { return mFileName; }
			set { mFileName = value; }
		}
		public byte[] Data
		{
			get { return mData; }
			set { mData = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Both operands are passed to RecordUtility.Equals, which decides equality.
		/// </summary>
		public static bool operator ==(
			DocumentRecord	lhs,
			DocumentRecord	rhs)
		{
			return RecordUtility.Equals(lhs, rhs);
		}

		public static bool operator !=(
			DocumentRecord 	lhs,
			DocumentRecord 	rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Anything that is not a DocumentRecord, null included, is unequal; otherwise the ==
		/// operator above decides.
		/// </summary>
		public override bool Equals(object other)
		{    
			if (!(other is DocumentRecord))
			{
				return false;
			}

      			return this == (DocumentRecord)other;
		}

		/// <summary>
		/// Returns the title, so the record shows as its title wherever it is turned into text, or
		/// null if no title is set.
		/// </summary>
		public override string ToString()
		{
			return mTitle;
		}
		
		#endregion
	}

	public class DocumentRecordList : System.Collections.Generic.List<DocumentRecord>
	{
	}
}
