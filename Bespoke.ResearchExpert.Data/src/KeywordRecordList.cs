/*
 * A growable list of KeywordRecord items with no extra members.
 */
using System.Collections.Generic;

namespace Bespoke.ResearchExpert.Data
{
    public class KeywordRecordList : List<KeywordRecord>
    {
        public KeywordRecordList()
        {
        }
    }
}
