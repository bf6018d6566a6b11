/*
 * Rebuilds the indent columns at the front of a grid: the count recorded on the item is removed,
 * the new count of 20-wide columns is inserted, and the remaining children are moved to the
 * columns after them, with Thumb children and the other children each numbered from the first free
 * column on their own. The calls must run in this order, since removal depends on the old count
 * and on the indent children sitting first.
 */
namespace Telerik.Windows.Controls.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Resources;
    using Telerik.Windows.Controls;
    using Telerik.Windows;

    public static class GroupHelper
    {
        public static void PerformGroupIndentation(IIndentItem indentItem, int indentColumns, Grid indentGrid)
        {
            RemoveIndentColumns(indentItem);
            CreateIndentColumns(indentItem, indentColumns, indentGrid);
            ResetChildrenPositions(indentItem, indentColumns, indentGrid);
        }

        /// <summary>
        /// Removes from the front as many columns, and indent children when those are created, as
        /// the previous call recorded in IndentColumns; it works on the item's own grid.
        /// </summary>
        private static void RemoveIndentColumns(IIndentItem indentItem)
        {
            for (int i = 0; i < indentItem.IndentColumns; i++)
            {
                indentItem.IndentGrid.ColumnDefinitions.RemoveAt(0);

                if (indentItem.ShouldCreateIndentItem)
                    indentItem.IndentGrid.Children.RemoveAt(0);
            }
        }

        private static void CreateIndentColumns(IIndentItem indentItem, int indentColumns, Grid indentGrid)
        {
            for (int i = 0; i < indentColumns; i++)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition();
                columnDefinition.Width = new GridLength(20d);
                indentGrid.ColumnDefinitions.Insert(0, columnDefinition);

                if (indentItem.ShouldCreateIndentItem)
                {
                    ContentControl indentObject = indentItem.CreateIndentItem();
                    // Columns are inserted at the front, so the child made in pass i belongs to
                    // column indentColumns - i - 1; with 3 columns the passes give 2, 1, 0,
                    // leaving children 0 to 2 in columns 0 to 2.
                    indentObject.SetValue(Grid.ColumnProperty, indentColumns - i - 1);
                    indentGrid.Children.Insert(0, indentObject);
                }
            }
        }

        private static void ResetChildrenPositions(IIndentItem indentItem, int indentColumns, Grid indentGrid)
        {
            if (indentGrid == null)
                return;

            int offset = 0;
            int thumbOffset = 0;
            int indentIndex = indentItem.ShouldCreateIndentItem ? indentColumns : 0;
            // Storing the count here is what lets the next RemoveIndentColumns remove exactly
            // these columns.
            indentItem.IndentColumns = indentColumns;
            for (int i = indentIndex; i < indentGrid.Children.Count; i++)
            {
                UIElement child = indentGrid.Children[i];
                if (!(child is Thumb))
                {
                    child.SetValue(Grid.ColumnProperty, offset + indentColumns);
                    offset++;
                }
                else
                {
                    child.SetValue(Grid.ColumnProperty, thumbOffset + indentColumns);
                    thumbOffset++;
                }
            }
        }
    }
}
