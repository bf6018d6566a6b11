/*
 * Hosts tabular data on top of the base data control, where most settings either live in
 * dependency properties or forward straight to the root TableDefinition that CreateTableDefinition
 * supplies. When ItemsSource is a DataSet and DataMember names one of its tables,
 * BuildHierarchyFromDataSet makes that table the root data source. It then walks the table's
 * DataRelations depth first, adding one child GridViewTableDefinition per relation, each with a
 * TableRelation of paired column names. The row and group appearance setters reset the master
 * items control's virtualizing panel so that realized rows pick up the new settings. Editor
 * mappings are held per grid in its own EditorsLoader, and in design mode the template step loads
 * sample data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.UI.GridView;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// <para>RadGridView is the main control of the Grid project.</para>
    /// </summary>
    [TemplatePart(Name = "PART_MasterGridContainer", Type = typeof(Border))]    
    public class RadGridView : GridViewDataControl, IThemable
    {
        #region AddingNewDataItem
        /// <summary>
        /// Backing delegate for AddingNewDataItem. The public event has custom accessors and cannot
        /// be invoked itself, so OnAddingNewDataItem raises this one.
        /// </summary>
        event EventHandler<GridViewAddingNewEventArgs> AddingNew;

        /// <summary>
        /// Occurs when adding a new data item.
        /// </summary>
        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem
        {
            add
            {
                this.AddingNew += value;
            }
            remove
            {
                this.AddingNew -= value;
            }
        }

        /// <summary>
        /// Calls the AddingNewDataItem event.
        /// </summary>
        /// <param name="e">The event data.</param>
        public virtual void OnAddingNewDataItem(GridViewAddingNewEventArgs e)
        {
            // With no subscribers the delegate is null, and invoking it would throw a
            // NullReferenceException.
            if (this.AddingNew != null)
            {
                this.AddingNew(this, e);
            }
        }
        #endregion

        #region DependencyProperties

        /// <summary>
        /// The key stays private, so only this class can set ItemsPanel; outside code reads it
        /// through ItemsPanelProperty.
        /// </summary>
        private static readonly DependencyPropertyKey ItemsPanelPropertyKey =
            DependencyProperty.RegisterReadOnly("ItemsPanel", typeof(ItemsPanelTemplate), typeof(RadGridView), new FrameworkPropertyMetadata());

        /// <summary>
        /// DependencyProperty that defines what occurs when a cell loses focus.
        /// </summary>
        public static readonly DependencyProperty ActionOnLostFocusProperty =
            DependencyProperty.Register("ActionOnLostFocus", typeof(ActionOnLostFocus), typeof(RadGridView), new FrameworkPropertyMetadata(default(ActionOnLostFocus)));

        /// <summary>
        /// DependencyProperty that defines whether the group panel is shown.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(RadGridView), new UIPropertyMetadata(true));

        /// <summary>
        /// DependencyProperty that defines when a data item will be changed.
        /// </summary>
        public static readonly DependencyProperty ValidationModeProperty =
            DependencyProperty.Register("ValidationMode", typeof(ValidationMode), typeof(RadGridView), new FrameworkPropertyMetadata(default(ValidationMode)));



        /// <summary>
        /// Identifies the ItemsPanel dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsPanelProperty = ItemsPanelPropertyKey.DependencyProperty;
        #endregion

        #region Fields

        /// <summary>
        /// Backs AutoGenerateHierarchyFromDataSet; it is false until set, so no hierarchy is built
        /// by default.
        /// </summary>
        private bool autoGenerateHierarchy;
        /// <summary>
        /// Name of the table inside a DataSet ItemsSource that becomes the root level; a null or
        /// empty value turns BuildHierarchyFromDataSet into a no-op.
        /// </summary>
        private string dataMember;
        /// <summary>
        /// Not created by the constructor, so GroupRowAppearance returns null until it is assigned.
        /// </summary>
        private GroupRowAppearanceSettings groupRowAppearance;
        private RowAppearanceSettings rowAppearance;
        /// <summary>
        /// One loader per grid, so RegisterDefaultEditor and RestoreDefaultEditors change only this
        /// instance's mappings.
        /// </summary>
        private EditorsLoader editorsLoader = new EditorsLoader();

        #endregion

        #region Common

        /// <summary>
        /// Initializes a new instance of the <see cref="RadGridView"/> class.
        /// </summary>
        public RadGridView()
        {
            // The default settings object gets this grid as owner at creation; a replacement
            // assigned later is re-attached in the RowAppearance setter.
            this.rowAppearance = new RowAppearanceSettings(this);
        }

        /// <summary>
        /// Occurs when a GridViewTableDefinition is created on ChildTableDefinitions collection.
        /// </summary>
        public event EventHandler<TableDefinitionCreatedEventArgs> ChildTableDefinitionAdded
        {
            // Handlers are attached to the root TableDefinition's event rather than stored on the
            // grid, so they stay with that definition object.
            add { this.TableDefinition.ChildTableDefinitionAdded += value; }
            remove { this.TableDefinition.ChildTableDefinitionAdded -= value; }
        }

        static RadGridView()
        {
            // Makes WPF look up the default style keyed by RadGridView instead of the one for the
            // base class.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadGridView), new FrameworkPropertyMetadata(typeof(RadGridView)));

        }

        /// <summary>
        /// When overridden in derived class, returns <see cref="T:Telerik.Windows.Controls.Data.DataControl.TableDefinition" /> that is used by the underlying engine.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="T:Telerik.Windows.Controls.Data.DataControl.TableDefinition" />.
        /// </returns>
        protected internal override TableDefinition CreateTableDefinition()
        {
            // Passing this grid lets the root definition reach its owner; the child definitions
            // made in BuildChildDataSetDefinitions use the parameterless constructor instead.
            return new GridViewTableDefinition(this);
        }

        /// <summary>
        /// <para>Defines the way a row appears in the grid.</para>
        /// </summary>
        [SRCategory("AppearanceCategory")]
        public RowAppearanceSettings RowAppearance
        {
            get
            {
                return this.rowAppearance;
            }
            set
            {
                this.rowAppearance = value;
                // Re-attaches the owner, since the assigned settings may have been created for
                // another grid or without one.
                this.rowAppearance.SetRadGridView(this);

                // MasterGridView applies the template if needed, but it is still null when no
                // template has produced the items control; in that case there are no realized rows
                // to refresh.
                if (this.MasterGridView != null)
                {
                    var virtualizingPanel = GridViewItemsControl.GetVirtualizingPanel(this.MasterGridView) as VirtualizingPanelBase;
                    if (virtualizingPanel != null)
                    {
                        // Drops the realized rows so they are regenerated with the new appearance
                        // settings.
                        virtualizingPanel.ResetVisibleItems();
                    }
                }
            }
        }

        /// <summary>
        /// <para>Defines the way group rows will appear in the grid.</para>
        /// </summary>
        [SRCategory("Appearance")]
        public GroupRowAppearanceSettings GroupRowAppearance
        {
            get
            {
                return this.groupRowAppearance;
            }
            set
            {
                this.groupRowAppearance = value;
                // Realized rows are reset so that group rows are rebuilt with the new settings.
                if (this.MasterGridView != null)
                {
                    var virtualizingPanel = GridViewItemsControl.GetVirtualizingPanel(this.MasterGridView) as VirtualizingPanelBase;
                    if (virtualizingPanel != null)
                    {
                        virtualizingPanel.ResetVisibleItems();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the GroupPanel is shown. Default value is True.
        /// </summary>
        public bool ShowGroupPanel
        {
            get
            {
                return (bool)GetValue(ShowGroupPanelProperty);
            }
            set
            {
                SetValue(ShowGroupPanelProperty, value);
            }
        }
    
        #endregion

        #region Public methods

        /// <summary>
        /// Gets or sets the <see cref="Telerik.Windows.Controls.Core.ActionOnLostFocus"/> of the grid.
        /// <para>If set to ActionOnLostFocus.CommitEdit, when a cell loses focus,
        /// its data item property will be committed to the underlying data item and the cell will exit edit mode.</para>
        /// <para>If set to ActionOnLostFocus.CancelEdit, when a cell loses focus, its data item property
        /// will <b>NOT</b> be committed to the underlying data item and the cell will exit edit mode.</para>
        /// <para>If set to ActionOnLostFocus.None, nothing is done with the edit when a cell loses focus.</para>
        /// </summary>
        public ActionOnLostFocus ActionOnLostFocus
        {
            get
            {
                return (ActionOnLostFocus)this.GetValue(ActionOnLostFocusProperty);
            }
            set
            {
                this.SetValue(ActionOnLostFocusProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the grid is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Stored on the root TableDefinition rather than in a dependency property, so it
                // cannot be the target of a binding or a style setter.
                return this.TableDefinition.IsReadOnly;
            }
            set
            {
                this.TableDefinition.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the data items will be automatically validated and committed at certain intervals.
        /// </summary>
        public ValidationMode ValidationMode
        {
            get
            {
                return (ValidationMode)GetValue(ValidationModeProperty);
            }
            set
            {
                SetValue(ValidationModeProperty, value);
            }
        }

        /// <summary>
        /// Gets the GridViewItemsControl in the inner template of the RadGridView.
        /// <para>Jump to the <see cref="F:Telerik.Windows.Controls.UI.RadGridView.MasterGridView">MasterGridView</see> member.</para>
        /// </summary>
        public GridViewItemsControl MasterGridView
        {
            get
            {
                if (this.ItemsControl == null)
                {
                    // Building the template here lets code reach the items control before the grid
                    // is loaded; ApplyTemplate does nothing if the template is already in place.
                    this.ApplyTemplate();
                }

                return this.ItemsControl;
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the grid will automatically generate columns when the <see cref="DataControl.ItemsSource"/> has been set.
        /// <para>Jump to the <see cref="P:Telerik.Windows.Controls.UI.RadGridView.AutoGenerateColumns">AutoGenerateColumns</see> member.</para>
        /// </summary>
        public bool AutoGenerateColumns
        {
            get
            {
                // Column generation is the root definition's AutoGenerateFieldDescriptors flag;
                // the grid keeps no separate value.
                return this.TableDefinition.AutoGenerateFieldDescriptors;
            }
            set
            {
                this.TableDefinition.AutoGenerateFieldDescriptors = value;
            }
        }

        /// <summary>
        /// <para>A simple way to get to a sub table of a DataSet to the grid. The object must be a DataSet and the DataMember property must be specified.</para>
        /// </summary>
        public string DataMember
        {
            get
            {
                return this.dataMember;
            }
            set
            {
                // Setting this rebuilds nothing. Call BuildHierarchyFromDataSet, or switch
                // AutoGenerateHierarchyFromDataSet on, afterwards.
                this.dataMember = value;
            }
        }

        /// <summary>
        /// <para>Gets or sets a value determining whether the grid will automatically build hierarchy from the DataSet object.
        /// <remarks>DataMember must be specified and the Columns collection must be empty</remarks></para>
        /// </summary>
        public bool AutoGenerateHierarchyFromDataSet
        {
            get
            {
                return this.autoGenerateHierarchy;
            }
            set
            {
                // Only a change triggers work. Setting true twice builds once, and switching to
                // false leaves any child definitions already built in place.
                if (this.autoGenerateHierarchy != value)
                {
                    this.autoGenerateHierarchy = value;

                    // With no ItemsSource the flag is only recorded, and no hierarchy is built at
                    // this point.
                    if (this.autoGenerateHierarchy && this.ItemsSource != null)
                    {
                        this.BuildHierarchyFromDataSet();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the hierarchy based on the specified DataSet.
        /// </summary>
        public void BuildHierarchyFromDataSet()
        {
            // Any other ItemsSource, or an empty DataMember, makes this a no-op rather than an
            // error.
            if (this.ItemsSource is DataSet && !string.IsNullOrEmpty(this.DataMember))
            {
                DataSet ds = (DataSet)this.ItemsSource;
                DataTable dataTable = ds.Tables[this.DataMember];

                // A rebuild replaces the levels an earlier build made instead of adding to them.
                this.TableDefinition.ChildTableDefinitions.Clear();
                // Only the engine's data source becomes the DataTable; ItemsSource keeps referring
                // to the whole DataSet.
                this.TableDefinition.DataSource = dataTable;
                // Starts the depth-first walk from the root table's relations. For example, a
                // Customers table related to Orders, and Orders related to OrderDetails, yields
                // the levels Customers, Orders, OrderDetails.
                this.BuildChildDataSetDefinitions(this.TableDefinition, dataTable.ChildRelations, new List<DataTable> { dataTable });
            }
        }

        /// <summary>
        /// Each DataRelation in the collection becomes a child definition under the given
        /// definition, and the walk then descends into the child table's own relations, unless that
        /// table is already on the walk's path, as with a self relation or a cycle. Siblings
        /// are therefore added in relation order, and each subtree is complete before the next
        /// sibling starts.
        /// </summary>
        private void BuildChildDataSetDefinitions(TableDefinition definition, DataRelationCollection childRelations, List<DataTable> tablesOnPath)
        {
            for (int i = 0; i < childRelations.Count; i++)
            {
                TableDefinition childDefinition = new GridViewTableDefinition();
                // The child is added to the parent before its relation and data source are set.
                definition.ChildTableDefinitions.Add(childDefinition);

                TableRelation relation = new TableRelation();
                // Parent and child columns are paired by position, and the relation name is
                // written on every pass with the same value. A relation from Customers.CustomerID
                // to Orders.CustomerID adds one pair (CustomerID, CustomerID); a two-column key
                // adds two pairs.
                for (int j = 0; j < childRelations[i].ParentColumns.Length; j++)
                {
                    relation.Name = childRelations[i].RelationName;
                    relation.FieldNames.Add(new FieldDescriptorNamePair(childRelations[i].ParentColumns[j].ColumnName, childRelations[i].ChildColumns[j].ColumnName));
                }
                childDefinition.Relation = relation;
                childDefinition.DataSource = childRelations[i].ChildTable;
                // Raised on the parent once the child's relation and data source are set, but
                // before the child's own children exist.
                definition.OnTableDefinitionCreated(new TableDefinitionCreatedEventArgs(childDefinition));

                if (!tablesOnPath.Contains(childRelations[i].ChildTable))
                    BuildChildDataSetDefinitions(childDefinition, childRelations[i].ChildTable.ChildRelations, new List<DataTable>(tablesOnPath) { childRelations[i].ChildTable });
            }
        }

        /// <summary>
        /// Registers the dataType and its editor as default mapping. Example: <code>grid.RegisterDefaultEditor(typeof(DateTime), typeof(MyDatePickerSettings))</code> registers <strong>MyDatePickerSettings</strong> as 
        /// the <see cref="IEditorSettings"/> for <see cref="DateTime"/> objects
        /// </summary>
        /// <param name="dataType">The type of underlying data field.</param>
        /// <param name="editorSettingsType">The type that implements <see cref="IEditorSettings"/>, which defines <see cref="IEditor"/> object.</param>
        public void RegisterDefaultEditor(Type dataType, Type editorSettingsType)
        {
            // Later CreateEditorSettings calls for this data type go through the same loader that
            // receives the registration.
            this.editorsLoader.RegisterDefaultEditor(dataType, editorSettingsType);
        }

        /// <summary>
        /// Resets the default mappings back to default for this RadGrid instance.
        /// </summary>
        public void RestoreDefaultEditors()
        {
            this.editorsLoader.RestoreDefaultEditors();
        }

        internal IEditorSettings CreateEditorSettings(Type dataType)
        {
            // Used inside the assembly to build editor settings from this grid's own mappings,
            // including any added through RegisterDefaultEditor.
            return this.editorsLoader.CreateEditorSettings(dataType);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Overridden.
        /// <remarks>When overriding this in derived classes, be sure to call the base implementation.</remarks>
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Runs only in a designer, where it replaces ItemsSource with the embedded
                // Customers sample view so the design surface shows rows.
                this.ItemsSource = DesignTimeDB.DesignData();
            }
        }

        #endregion

        /// <summary>
        /// Resets theming for the provided element.
        /// </summary>
        /// <param name="element">The element to reset theme on.</param>
        public void ResetTheme(FrameworkElement element)
        {
            // Works on the passed element, not on this instance; an element that is not a
            // RadGridView makes the cast throw InvalidCastException.
            RadGridView radGridView = (RadGridView)element;
            if (radGridView.Template != null)
            {
                // FindName returns null when the template has no part of that name; a part of
                // another type makes the cast throw.
                Border masterContainer = (Border)radGridView.Template.FindName("PART_MasterGridContainer", radGridView);
                if (masterContainer != null)
                {
                    // Remove the MasterGridView from the logical and visual tree so that its resources are reloaded when the theme is changed.
                    masterContainer.Child = null;
                }
            }
        }
    }
}
