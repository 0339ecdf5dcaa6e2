/*
 * A named list type for DocumentKeywordLinkRecord values that adds no members to List.
 */
using System.Collections.Generic;

namespace Bespoke.ResearchExpert.Data
{
    public class DocumentKeywordLinkRecordList : List<DocumentKeywordLinkRecord>
    {
    }
}
