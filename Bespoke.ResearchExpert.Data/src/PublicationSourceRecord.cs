using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Bespoke.ResearchExpert.Data
{
	/// <summary>
	/// Defines an individual Publication Source Record.
	/// </summary>
	public class PublicationSourceRecord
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
		/// Provides access to the name field.
		/// </summary>
		public string Name
		{
			[DebuggerStepThroughAttribute()]
			get { return mName; }
			[DebuggerStepThroughAttribute()]
			set { mName = value; }
		}

		/// <summary>
		/// Provides access to the type key field.
		/// </summary>
		public int TypeKey
		{
			[DebuggerStepThroughAttribute()]
			get { return mTypeKey; }
			[DebuggerStepThroughAttribute()]
			set { mTypeKey = value; }
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PublicationSourceRecord()
		{
		}

		/// <summary>
		/// Creation constructor.
		/// </summary>
		public PublicationSourceRecord(int key, string name, int typeKey)
		{
			mKey = key;
			mName = name;
			mTypeKey = typeKey;
		}

		/// <summary>
		/// Overloaded equality operator.
		/// </summary>
		public static bool operator==(PublicationSourceRecord lhs, PublicationSourceRecord rhs)
		{
			return RecordUtility.Equals<PublicationSourceRecord>(lhs, rhs);
		}

		/// <summary>
		/// Overloaded inequality operator.
		/// </summary>
		public static bool operator!=(PublicationSourceRecord lhs, PublicationSourceRecord rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Overloaded .NET Equals operator.
		/// </summary>
		public override bool Equals(object other)
		{
			if (!(other is PublicationSourceRecord))
				return false;
			return this == (PublicationSourceRecord)other;
		}

		/// <summary>
		/// Serves as a string representation of the class.
		/// </summary>
		public override string ToString()
		{
			return mName;
		}

		public static readonly int KeySize = 4;
		public static readonly int NameSize = 60;

		private int mKey;
		private string mName;
		private int mTypeKey;
	}

	/// <summary>
	/// Defines a collection of records.
	/// </summary>
	public class PublicationSourceRecordList : List<PublicationSourceRecord>
	{
	}
}
