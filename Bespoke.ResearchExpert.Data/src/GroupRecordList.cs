/*
 * A named list type for GroupRecord values that adds no members to List.
 */
using System.Collections.Generic;

namespace Bespoke.ResearchExpert.Data
{
    public class GroupRecordList : List<GroupRecord>
    {
    }
}
