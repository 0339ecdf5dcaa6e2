using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Bespoke.ResearchExpert.Data
{
	/// <summary>
	/// Defines an individual User Record.
	/// </summary>
	public class UserRecord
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
		/// Provides access to the username field.
		/// </summary>
		public string Username
		{
			[DebuggerStepThroughAttribute()]
			get { return mUsername; }
			[DebuggerStepThroughAttribute()]
			set { mUsername = value; }
		}

		/// <summary>
		/// Provides access to the password field.
		/// </summary>
		public string Password
		{
			[DebuggerStepThroughAttribute()]
			get { return mPassword; }
			[DebuggerStepThroughAttribute()]
			set { mPassword = value; }
		}

		/// <summary>
		/// Provides access to the is site administrator field.
		/// </summary>
		public bool IsSiteAdministrator
		{
			[DebuggerStepThroughAttribute()]
			get { return mIsSiteAdministrator; }
			[DebuggerStepThroughAttribute()]
			set { mIsSiteAdministrator = value; }
		}

		/// <summary>
		/// Provides access to the fullname field.
		/// </summary>
		public string FullName
		{
			[DebuggerStepThroughAttribute()]
			get { return mFullName; }
			[DebuggerStepThroughAttribute()]
			set { mFullName = value; }
		}

		/// <summary>
		/// Provides access to the email address field.
		/// </summary>
		public string EmailAddress
		{
			[DebuggerStepThroughAttribute()]
			get { return mEmailAddress; }
			[DebuggerStepThroughAttribute()]
			set { mEmailAddress = value; }
		}

		/// <summary>
		/// Provides access to the url field.
		/// </summary>
		public string Url
		{
			[DebuggerStepThroughAttribute()]
			get { return mUrl; }
			[DebuggerStepThroughAttribute()]
			set { mUrl = value; }
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public UserRecord()
		{
		}

		/// <summary>
		/// Creation constructor.
		/// </summary>
		public UserRecord(int key, string username, string password, bool isSiteAdministrator,
			string fullName, string emailAddress, string url)
		{
			mKey = key;
			mUsername = username;
			mPassword = password;
			mIsSiteAdministrator = isSiteAdministrator;
			mFullName = fullName;
			mEmailAddress = emailAddress;
			mUrl = url;
		}

		/// <summary>
		/// Overloaded equality operator.
		/// </summary>
		public static bool operator==(UserRecord lhs, UserRecord rhs)
		{
			return RecordUtility.Equals<UserRecord>(lhs, rhs);
		}

		/// <summary>
		/// Overloaded inequality operator.
		/// </summary>
		public static bool operator!=(UserRecord lhs, UserRecord rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Overloaded .NET Equals operator.
		/// </summary>
		public override bool Equals(object other)
		{
			if (!(other is UserRecord))
				return false;
			return this == (UserRecord)other;
		}

		/// <summary>
		/// Serves as a string representation of the class.
		/// </summary>
		public override string ToString()
		{
			return mUsername;
		}

		public static readonly int KeySize = 4;
		public static readonly int UsernameSize = 30;
		public static readonly int PasswordSize = 30;
		public static readonly int IsSiteAdministratorSize = 1;
		public static readonly int FullNameSize = 60;
		public static readonly int EmailAddressSize = 128;
		public static readonly int UrlSize = 255;

		private int mKey;
		private string mUsername;
		private string mPassword;
		private bool mIsSiteAdministrator;
		private string mFullName;
		private string mEmailAddress;
		private string mUrl;
	}

	/// <summary>
	/// Defines a collection of records.
	/// </summary>
	public class UserRecordList : List<UserRecord>
	{
	}
}
