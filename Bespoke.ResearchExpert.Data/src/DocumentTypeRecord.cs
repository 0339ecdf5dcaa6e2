/*
 * Holds one document type as key, name, file extension and HTTP content type, with a list type
 * that finds entries by name; both operators and Equals defer to RecordUtility.Equals.
 */
using System;
using System.Collections.Generic;

using Bespoke.Common;

namespace Bespoke.ResearchExpert.Data
{
	public class DocumentTypeRecord
	{
		/// <summary>
		/// The size limits are only published as constants; the constructor and setters store
		/// values as given and check nothing against them.
		/// </summary>
		public static readonly int KeySize = 4;
		public static readonly int NameSize = 30;
		public static readonly int FileExtensionSize = 10;
		public static readonly int HttpContentTypeSize = 30;

		public int Key
		{
			get
			{
				return mKey;
			}
			set
			{
				mKey = value;
			}
		}

		public string Name
		{
			get
			{
				return mName;
			}
			set
			{
				mName = value;
			}
		}

		public string FileExtension
		{
			get
			{
				return mFileExtension;
			}
			set
			{
				mFileExtension = value;
			}
		}

		public string HttpContentType
		{
			get
			{
				return mHttpContentType;
			}
			set
			{
				mHttpContentType = value;
			}
		}

		public DocumentTypeRecord()
		{
		}

		public DocumentTypeRecord( int key, string name, string fileExtension, string httpContentType )
		{
			mKey = key;
			mName = name;
			mFileExtension = fileExtension;
			mHttpContentType = httpContentType;
		}

		public static bool operator ==( DocumentTypeRecord lhs, DocumentTypeRecord rhs )
		{
			return RecordUtility.Equals<DocumentTypeRecord>( lhs, rhs );
		}

		public static bool operator !=( DocumentTypeRecord lhs, DocumentTypeRecord rhs )
		{
			return !( lhs == rhs );
		}

		/// <summary>
		/// A null or another type fails the is test and returns false, so the cast after it never
		/// throws.
		/// </summary>
		public override bool Equals( object other )
		{
			if ( !( other is DocumentTypeRecord ) )
			{
				return false;
			}
			return ( this == (DocumentTypeRecord)other );
		}

		public override string ToString()
		{
			return mName;
		}

		private int mKey;
		private string mName;
		private string mFileExtension;
		private string mHttpContentType;
	}

	public class DocumentTypeRecordList : List<DocumentTypeRecord>
	{
		/// <summary>
		/// Returns the first index whose Name equals the argument under case-sensitive ordinal ==,
		/// or -1 when none does; passing a record instead of a string calls the inherited List
		/// IndexOf.
		/// </summary>
		public int IndexOf( string documentTypeName )
		{
			for ( int i = 0; i < Count; i++ )
			{
				if ( this[i].Name == documentTypeName )
				{
					return i;
				}
			}
			return -1;
		}
	}
}
