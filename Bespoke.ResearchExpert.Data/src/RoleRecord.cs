/*
 * Represents a role by key, name and description, with a list type that finds a role by name;
 * equality goes through RecordUtility.Equals and ToString returns the name.
 */
using System;
using System.Collections.Generic;

using Bespoke.Common;

namespace Bespoke.ResearchExpert.Data
{
	public class RoleRecord
	{
		public static readonly int KeySize = 4;
		public static readonly int NameSize = 30;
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

		public RoleRecord()
		{
		}

		public RoleRecord( int key, string name, string description )
		{
			mKey = key;
			mName = name;
			mDescription = description;
		}

		public static bool operator ==( RoleRecord lhs, RoleRecord rhs )
		{
			return RecordUtility.Equals<RoleRecord>( lhs, rhs );
		}

		public static bool operator !=( RoleRecord lhs, RoleRecord rhs )
		{
			return !( lhs == rhs );
		}

		/// <summary>
		/// Any value that is not a RoleRecord, null included, fails the is test and returns false.
		/// </summary>
		public override bool Equals( object other )
		{
			if ( !( other is RoleRecord ) )
			{
				return false;
			}
			return ( this == (RoleRecord)other );
		}

		public override string ToString()
		{
			return mName;
		}

		private int mKey;
		private string mName;
		private string mDescription;
	}

	public class RoleRecordList : List<RoleRecord>
	{
		/// <summary>
		/// Linear scan returning the first match by exact, case-sensitive Name, or -1; a null
		/// roleName matches a role whose Name is null.
		/// </summary>
		public int IndexOf( string roleName )
		{
			for ( int i = 0; i < Count; i++ )
			{
				if ( this[i].Name == roleName )
				{
					return i;
				}
			}
			return -1;
		}
	}
}
