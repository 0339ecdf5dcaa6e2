/*
 * Links a repository to a group under a role by holding the three keys, with no size constants or
 * ToString override; both operators and Equals leave the comparison to RecordUtility.Equals.
 */
using System;
using System.Collections.Generic;

using Bespoke.Common;

namespace Bespoke.ResearchExpert.Data
{
	public class RepositoryGroupLinkRecord
	{
		public int RepositoryKey
		{
			get
			{
				return mRepositoryKey;
			}
			set
			{
				mRepositoryKey = value;
			}
		}

		public int GroupKey
		{
			get
			{
				return mGroupKey;
			}
			set
			{
				mGroupKey = value;
			}
		}

		public int RoleKey
		{
			get
			{
				return mRoleKey;
			}
			set
			{
				mRoleKey = value;
			}
		}

		public RepositoryGroupLinkRecord()
		{
		}

		public RepositoryGroupLinkRecord( int repositoryKey, int groupKey, int roleKey )
		{
			mRepositoryKey = repositoryKey;
			mGroupKey = groupKey;
			mRoleKey = roleKey;
		}

		public static bool operator ==( RepositoryGroupLinkRecord lhs, RepositoryGroupLinkRecord rhs )
		{
			return RecordUtility.Equals<RepositoryGroupLinkRecord>( lhs, rhs );
		}

		/// <summary>
		/// Defined as the negation of ==, so the two operators can never disagree.
		/// </summary>
		public static bool operator !=( RepositoryGroupLinkRecord lhs, RepositoryGroupLinkRecord rhs )
		{
			return !( lhs == rhs );
		}

		/// <summary>
		/// A null or any other type returns false without reaching the cast.
		/// </summary>
		public override bool Equals( object other )
		{
			if ( !( other is RepositoryGroupLinkRecord ) )
			{
				return false;
			}
			return ( this == (RepositoryGroupLinkRecord)other );
		}
		private int mRepositoryKey;
		private int mGroupKey;
		private int mRoleKey;
	}

	/// <summary>
	/// Adds nothing to List, so all lookups use the inherited members.
	/// </summary>
	public class RepositoryGroupLinkRecordList : List<RepositoryGroupLinkRecord>
	{
	}
}
