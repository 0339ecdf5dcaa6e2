/*
 * Holds a group's key, the key of its user and its name. Equality is delegated to
 * RecordUtility.Equals, and ToString returns the name.
 */
using System;

namespace Bespoke.ResearchExpert.Data
{
    public class GroupRecord
    {
        /// <summary>
        /// Passed as the parameter size when UserGroupLinkManager sends a group key; 4 matches the
        /// byte width of an Int32.
        /// </summary>
        public static readonly Int32 KeySize = 4;
        private Int32 mKey;
        public Int32 Key
        {
            get { return mKey; }
            set { mKey = value; }
        }

        private Int32 mUserKey;
        public Int32 UserKey
        {
            get { return mUserKey; }
            set { mUserKey = value; }
        }

        /// <summary>
        /// Size intended for the name parameter; nothing in this class checks or truncates Name
        /// against it.
        /// </summary>
        public static readonly Int32 NameSize = 60;
        private String mName;
        public String Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public GroupRecord()
        {
        }

        public GroupRecord(Int32 key, Int32 userKey, String name)
        {
            mKey = key;
            mUserKey = userKey;
            mName = name;
        }

        // === Methods ===
        public static bool operator ==(GroupRecord lhs, GroupRecord rhs)
        {
            return RecordUtility.Equals<GroupRecord>(lhs, rhs);
        }
        public static bool operator !=(GroupRecord lhs, GroupRecord rhs)
        {
            return !(lhs == rhs);
        }
        public override bool Equals(object other)
        {
            // False for null and for any other type, because the is test fails for both.
            if (!(other is GroupRecord))
                return false;

            return (this == (GroupRecord)other);
        }
        public override string ToString()
        {
            // Returns null when Name was never set, so code that displays the record shows
            // nothing.
            return mName;
        }
    }
}
