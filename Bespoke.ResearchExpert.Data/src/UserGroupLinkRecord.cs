/*
 * Holds one link of a user key, a group key and a role key as settable integers. Equality for both
 * operators and Equals is delegated to RecordUtility.Equals.
 */
using System;

namespace Bespoke.ResearchExpert.Data
{
    public class UserGroupLinkRecord
    {
        private Int32 mUserKey;
        public Int32 UserKey
        {
            get { return mUserKey; }
            set { mUserKey = value; }
        }

        private Int32 mGroupKey;
        public Int32 GroupKey
        {
            get { return mGroupKey; }
            set { mGroupKey = value; }
        }

        private Int32 mRoleKey;
        /// <summary>
        /// Carries the role for the pair; UserGroupLinkManager sends it on add and update but not
        /// on delete.
        /// </summary>
        public Int32 RoleKey
        {
            get { return mRoleKey; }
            set { mRoleKey = value; }
        }

        public UserGroupLinkRecord()
        {
        }

        public UserGroupLinkRecord(Int32 userKey, Int32 groupKey, Int32 roleKey)
        {
            mUserKey = userKey;
            mGroupKey = groupKey;
            mRoleKey = roleKey;
        }

        // === Methods ===
        public static bool operator ==(UserGroupLinkRecord lhs, UserGroupLinkRecord rhs)
        {
            return RecordUtility.Equals<UserGroupLinkRecord>(lhs, rhs);
        }
        public static bool operator !=(UserGroupLinkRecord lhs, UserGroupLinkRecord rhs)
        {
            // Defined as the negation of ==, so the two operators always give opposite answers.
            return !(lhs == rhs);
        }
        public override bool Equals(object other)
        {
            // False for null and for any other type, because the is test fails for both before the
            // cast runs.
            if (!(other is UserGroupLinkRecord))
                return false;

            return (this == (UserGroupLinkRecord)other); 
        }
    }
}
