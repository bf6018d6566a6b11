/*
 * Holds routed event data for a grouping request on the field with a given unique name, plus an
 * action, an optional insertion index and a header-drag flag, all internal and settable after
 * construction.
 */
using System.Windows;

namespace Telerik.Windows.Controls.UI.GridView
{
    public class GroupingRequestedEventArgs : RoutedEventArgs
    {
        private GroupingEventAction action;
        private int? insertionIndex;
        private string uniqueName;
        private bool dragIsFromGridViewHeader;

        internal GroupingEventAction Action
        {
            get { return this.action; }
            set { this.action = value; }
        }

        /// <summary>
        /// Only UniqueName is set here, so InsertionIndex stays null and DragIsFromGridViewHeader
        /// false until assigned.
        /// </summary>
        internal GroupingRequestedEventArgs(string uniqueName)
        {
            this.UniqueName = uniqueName;
        }

        internal int? InsertionIndex
        {
            get { return this.insertionIndex; }
            set { this.insertionIndex = value; }
        }

        internal string UniqueName
        {
            get { return this.uniqueName; }
            set { this.uniqueName = value; }
        }
        
        internal bool DragIsFromGridViewHeader
        {
            get { return this.dragIsFromGridViewHeader; }
            set { this.dragIsFromGridViewHeader = value; }
        }
    }
}
