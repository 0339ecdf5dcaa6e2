/*
 * A named list type for UserGroupLinkRecord values that adds no members to List.
 */
using System.Collections.Generic;

namespace Bespoke.ResearchExpert.Data
{
    public class UserGroupLinkRecordList : List<UserGroupLinkRecord>
    {
    }
}
