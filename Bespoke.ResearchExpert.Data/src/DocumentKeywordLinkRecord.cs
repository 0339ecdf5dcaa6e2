/*
 * Holds one link between a document key and a keyword key as two settable integers. Both equality
 * operators and Equals go through RecordUtility.Equals, so the comparison rule is whatever that
 * helper applies.
 */
namespace Bespoke.ResearchExpert.Data
{
    public class DocumentKeywordLinkRecord
    {
        private int mDocumentKey;
        public int DocumentKey
        {
            get { return mDocumentKey; }
            set { mDocumentKey = value; }
        }

        private int mKeywordKey;
        public int KeywordKey
        {
            get { return mKeywordKey; }
            set { mKeywordKey = value; }
        }

        public DocumentKeywordLinkRecord()
        {
        }

        public DocumentKeywordLinkRecord(int documentKey, int keywordKey)
        {
            mDocumentKey = documentKey;
            mKeywordKey = keywordKey;
        }

        // === Methods ===
        public static bool operator ==(DocumentKeywordLinkRecord lhs, DocumentKeywordLinkRecord rhs)
        {
            return RecordUtility.Equals<DocumentKeywordLinkRecord>(lhs, rhs);
        }
        public static bool operator !=(DocumentKeywordLinkRecord lhs, DocumentKeywordLinkRecord rhs)
        {
            // Defined as the negation of ==, so the two operators always give opposite answers for
            // the same pair.
            return !(lhs == rhs);
        }
        public override bool Equals(object other)
        {
            // The is test fails for null as well as for other types, so Equals returns false for
            // both before the cast below can run.
            if (!(other is DocumentKeywordLinkRecord))
                return false;

            return (this == (DocumentKeywordLinkRecord)other); 
        }
    }
}
