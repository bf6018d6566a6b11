/*
 * Builds the cells of one grid row inside the template's PART_RowGrid. Once the template is
 * applied, it clears the grid and lets GroupHelper indent it for each group description. It then
 * adds one column and one cell for each visible data field, and finally appends a zero-width
 * column on the right. RadRowItem must be set before the template is applied or before
 * CreateDataCells is called again; otherwise nothing is built. Each cell goes into both the row
 * item's Items and the grid, and the row item is notified once per cell and once after all cells.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.UI.GridView.Rows;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents an implementation of Control that is a container for the group cells in certain GridViewRow.
    /// </summary>
    [TemplatePart(Name = "PART_RowGrid", Type = typeof(Grid))] 
    public class DataCellsPresenter : Control
    {
        static DataCellsPresenter()
        {
            // Makes the theme's style and template for this type the default look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataCellsPresenter), new FrameworkPropertyMetadata(typeof(DataCellsPresenter)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code 
        /// or internal processes (such as a rebuilding layout pass) call 
        /// ApplyTemplate. In simplest terms, this means the method is called just 
        /// before a UI element displays in an application. For more information, 
        /// see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
        
            base.OnApplyTemplate();
            // Cells are built only after the base call, so the applied template and its
            // PART_RowGrid exist to be looked up.
            this.CreateDataCells();
        }

        /// <summary>
        /// Creates the data cells in the RowGrid.
        /// </summary>
        public void CreateDataCells()
        {
            if (this.RadRowItem == null)
                return;

            // If the template has no Grid named PART_RowGrid, the method builds nothing.
            Grid grid = this.Template.FindName("PART_RowGrid", this) as Grid;
            if (grid != null)
            {
                // Grid children and column definitions are cleared so each call rebuilds the grid
                // layout from scratch.
                grid.Children.Clear();
                grid.ColumnDefinitions.Clear();

                // IndentColumns is reset to zero before indentation is redone for the current
                // number of group descriptions.
                this.RadRowItem.IndentColumns = 0;
                GroupHelper.PerformGroupIndentation(this.RadRowItem, this.RadRowItem.Record.RecordManager.GroupDescriptions.Count, grid);

                this.CreateItems(grid);

                // A trailing column of width zero is always added after the data columns.
                ColumnDefinition rightColumn = new ColumnDefinition();
                rightColumn.Width = new GridLength(0);
                grid.ColumnDefinitions.Add(rightColumn);
            }
        }

        /// <summary>
        /// Creates the cells for each data column (business object property).
        /// </summary>
        private void CreateItems(Grid grid)
        {
            // When there are no field descriptors, no cells are made and RowItemsCreated is not
            // called.
            if (this.RadRowItem.Record.RecordManager.FieldDescriptors == null)
                return;

            // Cell column indexes start after the group count. With two group descriptions, the
            // first visible field lands in column 2 and the next in column 3.
            int i = this.RadRowItem.Record.RecordManager.GroupDescriptions.Count();
            foreach (Telerik.Windows.Controls.Core.Data.IFieldDescriptor field in this.RadRowItem.Record.RecordManager.TableDefinition.FieldDescriptors)
            {
                if (field is Telerik.Windows.Controls.Core.Data.IDataFieldDescriptor)
                {
                    Telerik.Windows.Controls.Core.Data.IDataFieldDescriptor propertyField = (Telerik.Windows.Controls.Core.Data.IDataFieldDescriptor)field;
                    // A hidden field gets neither a column nor a cell, and i does not advance, so
                    // the visible cells stay in adjacent columns.
                    if (!propertyField.IsVisible)
                        continue;

                    ColumnDefinition definition = new ColumnDefinition();
                    grid.ColumnDefinitions.Add(definition);

                    GridViewCellBase item = this.RadRowItem.CreateItem();
                    this.RadRowItem.Items.Add(item);

                    item.Field = this.RadRowItem.Record.Fields[propertyField];
                    item.SetValue(Grid.ColumnProperty, i);
                    grid.Children.Add(item);

                    // The row item receives each new cell along with its field, column definition,
                    // grid and column index.
                    this.RadRowItem.RowItemCreated(item, propertyField, definition, grid, i);
                    i++;
                }
            }

            this.RadRowItem.RowItemsCreated();
        }

        /// <summary>
        /// Gets or sets the RadRowItem.
        /// </summary>
        /// <value>The RadGridViewRowItem.</value>
        public GridViewRowItem RadRowItem { get; set; }
    }
}
