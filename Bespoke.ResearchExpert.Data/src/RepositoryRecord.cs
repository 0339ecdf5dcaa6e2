/*
 * Describes one repository by key, owning user key, creation date, name and description, with a
 * plain list type for collections of them. Both equality operators and Equals route through
 * RecordUtility.Equals, and ToString returns the name.
 */
using System;
using System.Collections.Generic;

using Bespoke.Common;

namespace Bespoke.ResearchExpert.Data
{
	public class RepositoryRecord
	{
		/// <summary>
		/// The size constants are only published; the constructor and setters accept values of any
		/// length.
		/// </summary>
		public static readonly int KeySize = 4;
		public static readonly int NameSize = 30;
		public static readonly int CreationDateSize = 8;
		public static readonly int DescriptionSize = 255;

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

		public int UserKey
		{
			get
			{
				return mUserKey;
			}
			set
			{
				mUserKey = value;
			}
		}

		public DateTime CreationDate
		{
			get
			{
				return mCreationDate;
			}
			set
			{
				mCreationDate = value;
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

		public string Description
		{
			get
			{
				return mDescription;
			}
			set
			{
				mDescription = value;
			}
		}

		/// <summary>
		/// Leaves both keys at 0, the creation date at DateTime.MinValue and the strings null.
		/// </summary>
		public RepositoryRecord()
		{
		}

		public RepositoryRecord( int key, int userKey, DateTime creationDate, string name, string description )
		{
			mKey = key;
			mUserKey = userKey;
			mCreationDate = creationDate;
			mName = name;
			mDescription = description;
		}

		public static bool operator ==( RepositoryRecord lhs, RepositoryRecord rhs )
		{
			return RecordUtility.Equals<RepositoryRecord>( lhs, rhs );
		}

		public static bool operator !=( RepositoryRecord lhs, RepositoryRecord rhs )
		{
			return !( lhs == rhs );
		}

		public override bool Equals( object other )
		{
			if ( !( other is RepositoryRecord ) )
			{
				return false;
			}
			return ( this == (RepositoryRecord)other );
		}

		/// <summary>
		/// Returns the name as stored, so it is null on a default-constructed record.
		/// </summary>
		public override string ToString()
		{
			return mName;
		}

		private int mKey;
		private int mUserKey;
		private DateTime mCreationDate;
		private string mName;
		private string mDescription;
	}

	public class RepositoryRecordList : List<RepositoryRecord>
	{
	}
}
