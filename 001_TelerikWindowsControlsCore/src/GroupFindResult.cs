/*
 * Carries four settable values between methods: a record list, an existing group with its index,
 * and a group for insertion.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.Core
{
    internal class GroupFindResult
    {
        public IList<Record> ParentRecords { get; set; }

        public GroupRecord ExistingGroup { get; set; }

        public int ExistingGroupIndex { get; set; }

        public GroupRecord GroupForInsertion { get; set; }
    }
}
