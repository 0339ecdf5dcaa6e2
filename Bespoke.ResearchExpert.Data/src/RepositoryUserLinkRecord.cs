/*
 * Links a user to a repository with a role, held as three integer keys and no key of its own.
 * Equality goes through RecordUtility, and RepositoryUserLinkRecordList is a list of these links.
 */
using System;

namespace Bespoke.ResearchExpert.Data
{
public class RepositoryUserLinkRecord
	{
		#region Fields

		private int mRepositoryKey;
		private int mUserKey;
		private int mRoleKey;

		#endregion

		#region Constructors

		public RepositoryUserLinkRecord() {}

		public RepositoryUserLinkRecord(
			int		repositoryKey,
			int		userKey,
			int		roleKey)
		{
			mRepositoryKey = repositoryKey;
			mUserKey = userKey;
			mRoleKey = roleKey;
		}

		#endregion

		#region Properties

		public int RepositoryKey
		{
			get { return mRepositoryKey; }
			set { mRepositoryKey = value; }
		}

		public int UserKey
		{
			get { return mUserKey; }
			set { mUserKey = value; }
		}

		public int RoleKey
		{
			get { return mRoleKey; }
			set { mRoleKey = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Both operands are passed to RecordUtility.Equals, which decides equality.
		/// </summary>
		public static bool operator ==(
			RepositoryUserLinkRecord	lhs,
			RepositoryUserLinkRecord	rhs)
		{
			return RecordUtility.Equals(lhs, rhs);
		}

		public static bool operator !=(
			RepositoryUserLinkRecord 	lhs,
			RepositoryUserLinkRecord 	rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Anything that is not a link record, null included, is unequal; otherwise the == operator
		/// decides.
		/// </summary>
		public override bool Equals(object other)
		{    
			if (!(other is RepositoryUserLinkRecord))
			{
				return false;
			}

      			return this == (RepositoryUserLinkRecord)other;
		}

		#endregion
	}

	public class RepositoryUserLinkRecordList : System.Collections.Generic.List<RepositoryUserLinkRecord>
	{
	}
}
