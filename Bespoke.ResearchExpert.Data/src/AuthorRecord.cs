using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Bespoke.ResearchExpert.Data
{
	/// <summary>
	/// Defines an individual Author Record.
	/// </summary>
	public class AuthorRecord
	{
		/// <summary>
		/// Provides access to the key field.
		/// </summary>
		public int Key
		{
			[DebuggerStepThroughAttribute()]
			get { return mKey; }
			[DebuggerStepThroughAttribute()]
			set { mKey = value; }
		}

		/// <summary>
		/// Provides access to the full name field.
		/// </summary>
		public string FullName
		{
			[DebuggerStepThroughAttribute()]
			get { return mFullName; }
			[DebuggerStepThroughAttribute()]
			set { mFullName = value; }
		}

		/// <summary>
		/// Provides access to the affiliation field.
		/// </summary>
		public string Affiliation
		{
			[DebuggerStepThroughAttribute()]
			get { return mAffiliation; }
			[DebuggerStepThroughAttribute()]
			set { mAffiliation = value; }
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public AuthorRecord()
		{
		}

		/// <summary>
		/// Creation constructor.
		/// </summary>
		public AuthorRecord(int key, string fullName, string affiliation)
		{
			mKey = key;
			mFullName = fullName;
			mAffiliation = affiliation;
		}

		/// <summary>
		/// Overloaded equality operator.
		/// </summary>
		public static bool operator==(AuthorRecord lhs, AuthorRecord rhs)
		{
			return RecordUtility.Equals<AuthorRecord>(lhs, rhs);
		}

		/// <summary>
		/// Overloaded inequality operator.
		/// </summary>
		public static bool operator!=(AuthorRecord lhs, AuthorRecord rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Overloaded .NET Equals operator.
		/// </summary>
		public override bool Equals(object other)
		{
			if (!(other is AuthorRecord))
				return false;
			return this == (AuthorRecord)other;
		}

		/// <summary>
		/// Serves as a string representation of the class.
		/// </summary>
		public override string ToString()
		{
			return mFullName;
		}

		public static readonly int KeySize = 4;
		public static readonly int FullNameSize = 60;
		public static readonly int AffiliationSize = 60;

		private int mKey;
		private string mFullName;
		private string mAffiliation;
	}

	/// <summary>
	/// Defines a collection of records.
	/// </summary>
	public class AuthorRecordList : List<AuthorRecord>
	{
	}
}
