/*
 * Supplies the grid's table blueprint. It builds the column collection, data columns, navigator
 * column and child table definitions. It also pushes the owning grid's read-only flag and its
 * background and gridline settings onto each data column. ConfigureColumns runs whenever
 * IsReadOnly is set, and it copies the owner's appearance values only into column properties that
 * still hold their default value, so anything set on a column directly is kept. Child definitions
 * are created and then re-marked with no owner, so they skip the appearance step until an owner is
 * assigned.
 */
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls.Core.Data;
using System.Collections;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Defines a blueprint for complex data structures mapped to .NET objects requiring an ItemsSource property. 
    /// Used when defining a hierarchy in the Grid.
    /// </summary>
    public class GridViewTableDefinition : TableDefinition
    {
        #region Private Members


        /// <summary>
        /// Casts the inherited Owner to the grid type; a null Owner yields null, and an Owner of
        /// another type throws InvalidCastException.
        /// </summary>
        private GridViewDataControl OwnerDataControl
        {
            get
            {
                return (GridViewDataControl)this.Owner;
            }
        }

        #endregion

        /// <summary>
        /// Configures every column.
        /// </summary>
        protected internal override void ConfigureColumns()
        {
            // Only descriptors that are GridViewDataColumn instances are configured; the navigator
            // column and any other descriptor kind is left untouched.
            foreach (IFieldDescriptor fieldDescriptor in this.FieldDescriptors)
            {
                GridViewDataColumn dataColumn = fieldDescriptor as GridViewDataColumn;
                if (dataColumn != null)
                {
                    // Each data column is pointed at the owning grid and takes the definition's
                    // read-only flag, replacing whatever IsReadOnly the column had before.
                    dataColumn.Owner = OwnerDataControl;
                    dataColumn.IsReadOnly = this.IsReadOnly;
                    this.SetColumnAppearanceProperties(dataColumn);
                }
            }
        }

        private void SetColumnAppearanceProperties(GridViewDataColumn dataColumn)
        {
            // With no owner there are no grid-level values to copy, which is the case for child
            // definitions made by CreateChildTableDefinition.
            if (this.Owner == null)
            {
                return;
            }

            // BaseValueSource.Default means no style, template, binding or local value has set the
            // property, so the grid's value is applied only then and a brush set on the column
            // wins. The value is assigned as a current value, so the source stays Default and
            // later calls apply the grid's new value.
            if (DependencyPropertyHelper.GetValueSource(dataColumn, GridViewColumn.BackgroundProperty).BaseValueSource == BaseValueSource.Default)
            {
                dataColumn.SetCurrentValue(GridViewColumn.BackgroundProperty, this.OwnerDataControl.ColumnBackground);
            }
            
            if (DependencyPropertyHelper.GetValueSource(dataColumn, GridViewColumn.VerticalGridlinesBrushProperty).BaseValueSource == BaseValueSource.Default)
            {
                dataColumn.SetCurrentValue(GridViewColumn.VerticalGridlinesBrushProperty, this.OwnerDataControl.VerticalGridlinesBrush);
            }           
			
            if (DependencyPropertyHelper.GetValueSource(dataColumn, GridViewColumn.VerticalGridlinesThicknessProperty).BaseValueSource == BaseValueSource.Default)
            {
                dataColumn.SetCurrentValue(GridViewColumn.VerticalGridlinesThicknessProperty, this.OwnerDataControl.VerticalGridlinesThickness);
            }
            
            if (DependencyPropertyHelper.GetValueSource(dataColumn, GridViewColumn.VerticalGridLinesVisibilityProperty).BaseValueSource == BaseValueSource.Default)
            {
                dataColumn.SetCurrentValue(GridViewColumn.VerticalGridLinesVisibilityProperty, this.OwnerDataControl.VerticalGridLinesVisibility);
            }
        }

        #region Public API

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewTableDefinition"/> class.
        /// </summary>
        public GridViewTableDefinition()
        {
        }

        /// <summary>
        /// Used for child definitions, with a null owner; the public constructor leaves Owner
        /// unset.
        /// </summary>
        internal GridViewTableDefinition(GridViewDataControl owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Gets or sets a value indicating whether user can interact with columns defined in this <see cref="GridViewTableDefinition"/> instance.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return base.IsReadOnly;
            }
            set
            {
                // The base value is stored before the columns are reconfigured, so
                // ConfigureColumns reads the new flag; setting the same value again still walks
                // every column.
                base.IsReadOnly = value;
                this.ConfigureColumns();
            }
        }

        #endregion

        #region TableDefinitionBase members

        /// <summary>
        /// Creates the fields collection.
        /// </summary>
        /// <returns></returns>
        public override IList<IFieldDescriptor> CreateFieldDescriptors()
        {
            // The column collection is given both the owning grid and this definition.
            return new GridViewColumnCollection(this.OwnerDataControl, this);
        }

        /// <summary>
        /// Create a new, data column bound to a certain <see cref="DataProperty"/>.
        /// </summary> 
        public override IDataFieldDescriptor CreateDataFieldDescriptor()
        {
            return new GridViewDataColumn();
        }

        /// <summary>
        /// Creates a detail table definition.
        /// </summary>
        /// <returns></returns>
        protected override TableDefinition CreateChildTableDefinition()
        {
            // Children start with no owner, so their OwnerDataControl is null.
            return new GridViewTableDefinition(null);
        }

        /// <summary>
        /// Creates the navigator field descriptor.
        /// </summary>
        /// <returns></returns>
        protected override IFieldDescriptor CreateNavigatorFieldDescriptor()
        {
            return new GridViewNavigatorColumn();
        }

        /// <summary>
        /// Executes after the primary <see cref="TableDefinitionBase"/> collection was changed and accepted.
        /// </summary>
        /// <param name="e">The <see cref="TableDefinitionCreatedEventArgs"/> instance containing the event data.</param>
        protected internal override void OnChildTableDefinitionAdded(TableDefinitionCreatedEventArgs e)
        {
            // The owner is cleared after the base handler has run, so whatever Owner the added
            // child carried, it ends up null here.
            base.OnChildTableDefinitionAdded(e);
            GridViewTableDefinition gridViewChildTableDefinition = e.TableDefinition as GridViewTableDefinition;
            if (gridViewChildTableDefinition != null)
            {
                gridViewChildTableDefinition.Owner = null;
            }
        }

        #endregion
    }
}
