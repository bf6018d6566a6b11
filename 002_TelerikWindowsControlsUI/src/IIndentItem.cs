/*
 * Describes an item indented by a settable number of columns, laid out in a grid, which says
 * whether it needs indent controls, creates them and applies group indentation.
 */
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    public interface IIndentItem
    {
        int IndentColumns
        {
            get;
            set;
        }

        Grid IndentGrid
        {
            get;
        }

        bool ShouldCreateIndentItem
        {
            get;
        }

        ContentControl CreateIndentItem();

        void PerformGroupIndentation(int indentColumns);
    }
}
