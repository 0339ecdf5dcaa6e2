/*
 * A named list type for PublicationSourceTypeRecord values that adds no members to List.
 */
using System.Collections.Generic;

namespace Bespoke.ResearchExpert.Data
{
    public class PublicationSourceTypeRecordList : List<PublicationSourceTypeRecord>
    {
    }
}
