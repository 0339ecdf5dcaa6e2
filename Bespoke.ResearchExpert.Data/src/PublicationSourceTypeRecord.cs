/*
 * Holds a publication source type's key and name. Equality is delegated to RecordUtility.Equals,
 * and ToString returns the name.
 */
using System;
using System.Xml.Serialization;

namespace Bespoke.ResearchExpert.Data
{
    public class PublicationSourceTypeRecord
    {
        public static readonly Int32 KeySize = 4;
        private Int32 mKey;
        public Int32 Key
        {
            get { return mKey; }
            set { mKey = value; }
        }

        public static readonly Int32 NameSize = 60;
        private String mName;
        public String Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public PublicationSourceTypeRecord()
        {
        }

        public PublicationSourceTypeRecord(Int32 key, String name)
        {
            mKey = key;
            mName = name;
        }

        // === Methods ===
        public static bool operator ==(PublicationSourceTypeRecord lhs, PublicationSourceTypeRecord rhs)
        {
            return RecordUtility.Equals<PublicationSourceTypeRecord>(lhs, rhs);
        }
        public static bool operator !=(PublicationSourceTypeRecord lhs, PublicationSourceTypeRecord rhs)
        {
            return !(lhs == rhs);
        }
        public override bool Equals(object other)
        {
            // False for null and for any other type, because the is test fails for both.
            if (!(other is PublicationSourceTypeRecord))
                return false;

            return (this == (PublicationSourceTypeRecord)other);
        }
        public override string ToString()
        {
            // Returns null when Name was never set, so a list bound to these records shows an
            // empty entry for it.
            return mName;
        }
    }
}
