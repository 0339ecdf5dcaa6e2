/*
 * Holds one keyword row as an integer key and a word. Equality is handed to RecordUtility.Equals,
 * and the text form is the word itself.
 */
using System;
using System.Data.SqlTypes;

using Bespoke.Common;
using Bespoke.Common.Data;

namespace Bespoke.ResearchExpert.Data
{
    //
    // Represents a record in the Keyword table.
    //
    public class KeywordRecord
    {

        //
        // Variables
        //

        private int mKey;
        private string mWord;

        //
        // Key accessor
        //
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

        //
        // Keyword accessor
        //
        public string Word
        {
            get
            {
                return mWord;
            }
            set
            {
                mWord = value;
            }
        }


        /// <summary>
        /// Fixed lengths that callers can pass when sizing command parameters, the same way the
        /// manager classes use the Size constants of other record types.
        /// </summary>
        public static readonly int KeySize = 4;
        public static readonly int WordSize = 50;

        /// <summary>
        /// Leaves Key at 0 and Word null until the setters run.
        /// </summary>
        public KeywordRecord()
        {

        }

        public KeywordRecord(int key, string word)
        {
            mKey = key;
            mWord = word;
        }

        // <summary>
        // Checks for equality
        // </summary>
        public static bool operator ==(KeywordRecord lhs, KeywordRecord rhs)
        {
            // ==, != and Equals all end up in this call, so any change to RecordUtility's
            // comparison changes all three together.
            return RecordUtility.Equals<KeywordRecord>(lhs, rhs);
        }

        // <summary>
        // Checks for inequality
        // </summary>
        public static bool operator !=(KeywordRecord lhs, KeywordRecord rhs)
        {
            return !(lhs == rhs);
        }

        // <summary>
        // Checks for equality
        // </summary>
        public override bool Equals(object other)
        {
            // The is test is false for null and for any other type, so Equals(null) returns false
            // without ever reaching ==.
            if (other is KeywordRecord)
            {
                return this == (KeywordRecord)other;
            }
            else
            {
                return false;
            }
        }


        // <summary>
        // Converts Word to String
        // </summary>
        public override string ToString()
        {
            // Returns null when Word was never set.
            return mWord;
        }
    }


}
