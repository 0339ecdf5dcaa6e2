/*
 * Holds one review row: its own key, the reviewed document's key, a creation date, the reviewing
 * user's key, a rating, comment text and attached bytes. The static size fields give column sizes
 * for database parameters, and equality goes through RecordUtility.
 */
using System;

namespace Bespoke.ResearchExpert.Data
{
public class ReviewRecord
	{
		#region Constants

		public static readonly int KeySize = 4;
		/// <summary>
		/// Eight bytes, the storage size of a SQL Server datetime value.
		/// </summary>
		public static readonly int CreationDateSize = 8;
		public static readonly int RatingSize = 1;
		/// <summary>
		/// The largest int value, used as the size for long text and binary parameters.
		/// </summary>
		public static readonly int CommentsSize = Int32.MaxValue;
		public static readonly int DataSize = Int32.MaxValue;

		#endregion
		
		#region Fields

		private int mKey;
		private int mDocumentKey;
		private DateTime mCreationDate;
		private int mUserKey;
		private int mRating;
		private string mComments;
		private byte[] mData;

		#endregion

		#region Constructors

		public ReviewRecord() {}

		public ReviewRecord(
			int		key,
			int		documentKey,
			DateTime	creationDate,
			int		userKey,
			int		rating,
			string		comments, 
			byte[]		data)
		{
			mKey = key;
			mDocumentKey = documentKey;
			mCreationDate = creationDate;
			mUserKey = userKey;
			mRating = rating;
			mComments = comments;
			mData = data;
		}

		#endregion

		#region Properties

		public int Key
		{
			get { return mKey; }
			set { mKey = value; }
		}

		public int DocumentKey
		{
			get { return mDocumentKey; }
			set { mDocumentKey = value; }
		}

		public DateTime CreationDate
		{
			get { return mCreationDate; }
			set { mCreationDate = value; }
		}

		public int UserKey
		{
			get { return mUserKey; }
			set { mUserKey = value; }
		}

		public int Rating
		{
			get { return mRating; }
			set { mRating = value; }
		}

		public string Comments
		{
			get { return mComments; }
			set { mComments = value; }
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
			ReviewRecord	lhs,
			ReviewRecord	rhs)
		{
			return RecordUtility.Equals(lhs, rhs);
		}

		public static bool operator !=(
			ReviewRecord 	lhs,
			ReviewRecord 	rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Returns false for anything that is not a ReviewRecord, null included; otherwise the ==
		/// operator decides.
		/// </summary>
		public override bool Equals(object other)
		{    
			if (!(other is ReviewRecord))
			{
				return false;
			}

      			return this == (ReviewRecord)other;
		}
		
		#endregion
	}

	public class ReviewRecordList : System.Collections.Generic.List<ReviewRecord>
	{
	}
}
