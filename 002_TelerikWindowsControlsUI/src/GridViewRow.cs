using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.UI.GridView.Rows;
using Telerik.Windows.Controls.UI.Rows;
using Telerik.Windows.Controls.UI.Cells;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    [TemplatePart(Name = "PART_PartialScrollContainer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_RowGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_NavigationGrid", Type = typeof(Grid))]
    public class GridViewRow : GridViewRowItem, IHorizontallyScrollable
    {
        /// <summary>
        /// Identifies the EditStarting RoutedEvent.
        /// </summary>
        public static readonly RoutedEvent PreviewEditStart;

        /// <summary>
        /// Identifies the PreviewEditCancel RoutedEvent.
        /// </summary>
        public static readonly RoutedEvent PreviewEditCancelEvent;

        /// <summary>
        /// Identifies the PreviewValidate RoutedEvent.
        /// </summary>
        public static readonly RoutedEvent PreviewValidateEvent;

        /// <summary>
        /// Identifies the EditEnded RoutedEvent.
        /// </summary>
        public static readonly RoutedEvent EditEndedEvent;

        /// <summary>
        /// Identifies the IsInEditMode DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty;

        /// <summary>
        /// Occurs before a GridViewRow is placed in edit mode.
        /// </summary>
        public event EventHandler<RecordCancelRoutedEventArgs> EditStarting
        {
            add
            {
                this.AddHandler(PreviewEditStart, value);
            }
            remove
            {
                this.RemoveHandler(PreviewEditStart, value);
            }
        }

        /// <summary>
        /// Occurs when editing ends without committing the edit value, giving you the opportunity to 
        /// cancel premature changes that were made to the data source.
        /// </summary>
        public event EventHandler<RecordCancelRoutedEventArgs> PreviewEditCancel
        {
            add
            {
                this.AddHandler(PreviewEditCancelEvent, value);
            }
            remove
            {
                this.RemoveHandler(PreviewEditCancelEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the GridViewRow value that has changed is about to be committed.
        /// </summary>
        public event EventHandler<RecordValidatingRoutedEventArgs> PreviewValidate
        {
            add
            {
                this.AddHandler(PreviewValidateEvent, value);
            }
            remove
            {
                this.RemoveHandler(PreviewValidateEvent, value);
            }
        }
        
        /// <summary>
        /// Occurs when the GridViewRow value that has changed has been committed.
        /// </summary>
        public event EventHandler<RecordRoutedEventArgs> EditEnded
        {
            add
            {
                this.AddHandler(EditEndedEvent, value);
            }
            remove
            {
                this.RemoveHandler(EditEndedEvent, value);
            }
        }

        /// <summary>
        /// Gets the strategy to use when losing focus on Cell/Row. 
        /// </summary>
        public override ActionOnLostFocus ActionOnLostFocus
        {
            get { return this.ParentRadGridView.ActionOnLostFocus; }
        }

        /// <summary>
        /// Gets the ValidationMode used for the Grid.
        /// </summary>
        public override ValidationMode ValidationMode
        {
            get { return this.ParentRadGridView.ValidationMode; }
        }

        static GridViewRow()
        {
            PreviewEditStart = EventManager.RegisterRoutedEvent("EditStarting", RoutingStrategy.Tunnel, typeof(EventHandler<RecordCancelRoutedEventArgs>), typeof(GridViewRow));
            PreviewEditCancelEvent = EventManager.RegisterRoutedEvent("EditCanceling", RoutingStrategy.Tunnel, typeof(EventHandler<RecordCancelRoutedEventArgs>), typeof(GridViewRow));
            PreviewValidateEvent = EventManager.RegisterRoutedEvent("Validating", RoutingStrategy.Tunnel, typeof(EventHandler<RecordValidatingRoutedEventArgs>), typeof(GridViewRow));

            EditEndedEvent = EventManager.RegisterRoutedEvent("EditEnded", RoutingStrategy.Bubble, typeof(EventHandler<RecordRoutedEventArgs>), typeof(GridViewRow));

            IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(GridViewRow), new FrameworkPropertyMetadata(false, IsInEditModeChanged, IsInEditModeChanging));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewRow), new FrameworkPropertyMetadata(typeof(GridViewRow)));
        }

        private HorizontalScroller horizontalScroller;
        
        /// <summary>
        /// Initializes a new instance of the GridViewRow class.
        /// </summary>
        public GridViewRow()
            : base()
        {
            this.horizontalScroller = new HorizontalScroller(this);
        }

        /// <summary>
        /// Gets whether this GridViewRow is in Edit Mode.
        /// Currently only one GridViewRow per GridView can be in Edit Mode.
        /// </summary>
        public bool IsInEditMode
        {
            get { return (bool)this.GetValue(IsInEditModeProperty); }
            set { this.SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Raises the Initialized event.
        /// By overriding this method you prevent the default behavior from subscribing
        /// to data changed events. Make sure you call the base method or unsubscribe from the row events
        /// when you override it.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += new RoutedEventHandler(this.GridViewRow_Loaded);
            Unloaded += new RoutedEventHandler(this.GridViewRow_Unloaded);
        }

        // A row loaded again (after a tab switch, say) subscribes again what unloading detached, once.
        void GridViewRow_Loaded(object sender, RoutedEventArgs e)
        {
            GridViewRowUnload();
            if (this.Record != null)
                GridViewRowLoad();
        }

        void GridViewRow_Unloaded(object sender, RoutedEventArgs e)
        {
            GridViewRowUnload();
        }

        internal void GridViewRowUnload()
        {
            
            if (this.Record != null)
            {
                foreach (GridViewCell cell in this.Items)
                {
                    cell.RequestEditStarting -= new EventHandler<FieldCancelRoutedEventArgs>(Cell_RequestEditStarting);
                    cell.EditStartingCancelled -= new EventHandler<FieldCancelRoutedEventArgs>(Cell_EditStartingCanceled);
                    cell.EditCancelled -= new EventHandler<FieldCancelRoutedEventArgs>(Cell_EditCanceled);
                    cell.ValidationPassed -= new EventHandler<FieldValidatingRoutedEventArgs>(Cell_ValidationPassed);
                    cell.EditCommitted -= new EventHandler<FieldRoutedEventArgs>(Cell_EditCommitted);
                }
                Record.RequestIsInEditModeChange -= new Record.RequestIsInEditModeChangeHandler(Row_RequestIsInEditModeChange);
            }
        }

        /// <summary>
        /// Implements the GridViewRowItem CreateItem() abstract method.
        /// </summary>
        /// <returns>A new GridViewCell.</returns>
        protected internal override GridViewCellBase CreateItem()
        {
            return new GridViewCell();
        }

        /// <summary>
        /// Implements the abstract CreateIndentItem() method.
        /// </summary>
        /// <returns>A new GridViewIndentCell.</returns>
        public override ContentControl CreateIndentItem()
        {
            return new GridViewIndentCell(); 
        }

        /// <summary>
        /// Implements the GridViewRowItem RowItemCreated() abstract method.
        /// </summary>
        /// <param name="item">The created GridViewCell/GridViewCellBase.</param>
        /// <param name="fieldDescriptor">The associated RadGridviewColumn/FieldDescriptor.</param>
        /// <param name="columnDefinition">The column definition for this row.</param>
        /// <param name="rowGrid">The created grid.</param>
        /// <param name="index">The visual index of the cell.</param>
        protected internal override void RowItemCreated(GridViewCellBase item, IFieldDescriptor fieldDescriptor, ColumnDefinition columnDefinition, Grid rowGrid, int index)
        {
            GridViewColumn.BindCellPropertiesToColumn(item, fieldDescriptor, columnDefinition, this.ParentGrid, GridViewColumn.CellStyleProperty);
        }

        /// <summary>
        /// Saves any edits that have been made in this GridViewRow object.
        /// </summary>
        public bool CommitEdit()
        {
            if(this.ParentGrid == null)
            {
                this.IsInEditMode = false;
                return true;
            }
            
            bool result = this.PerformValidation();
            if (result)
            {
                this.SetOutOfEditMode();
                this.Cell_EditCommitted(this, null);
            }

            return result;
        }

        /// <summary>
        /// Resets the GridViewRow's edited values to their original values before edit mode was entered.
        /// </summary>
        public void CancelEdit()
        {
            this.IsInEditMode = false;
        }

        internal void SetOutOfEditMode()
        {
            this.suppressEditCancellingEvent = true;
            this.IsInEditMode = false;
            this.suppressEditCancellingEvent = false;
        }

        /// <summary>
        /// Sets the specified position of horizontal scroll.
        /// </summary>
        /// <param name="newHorizontalOffset">New value for the horizontal offset.</param>
        public void SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            this.horizontalScroller.SetHorizontalScrollOffset(newHorizontalOffset);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            ScrollViewer partialScrollContainer = (ScrollViewer)FrameworkElementExtensions.GetChildByName(this, "PART_PartialScrollContainer");
            if (partialScrollContainer == null)
            {
                return arrangeBounds;
            }

            GridViewItemsControl itemsControl = this.GetVisualParent<GridViewItemsControl>();
            if (itemsControl != null)
            {
                HorizontalScroller.ConfigureHorizontalOffsetRenderTransform((UIElement)partialScrollContainer.Content, -horizontalScroller.HorizontalScrollOffset + itemsControl.expanderIndent);
            }

            return arrangeBounds;
        }

        protected internal override Style GetAlternateStyle(RadGridView radGridView)
        {
            return radGridView.RowAppearance.AlternateRowStyle;
        }

        protected internal override Style GetNormalStyle(RadGridView radGridView)
        {
            return radGridView.RowAppearance.RowStyle;
        }

        internal override void RowItemsCreated()
        {
            base.RowItemsCreated();
            GridViewRowLoad();
        }

        internal void GridViewRowLoad()
        {
            foreach (GridViewCell cell in this.Items)
            {
                cell.RequestEditStarting += new EventHandler<FieldCancelRoutedEventArgs>(Cell_RequestEditStarting);
                cell.EditStartingCancelled += new EventHandler<FieldCancelRoutedEventArgs>(Cell_EditStartingCanceled);
                cell.EditCancelled += new EventHandler<FieldCancelRoutedEventArgs>(Cell_EditCanceled);
                cell.ValidationPassed += new EventHandler<FieldValidatingRoutedEventArgs>(Cell_ValidationPassed);
                cell.EditCommitted += new EventHandler<FieldRoutedEventArgs>(Cell_EditCommitted);
            }
            Record.RequestIsInEditModeChange += new Record.RequestIsInEditModeChangeHandler(Row_RequestIsInEditModeChange);
        }

        protected override void InitializeCustomFields(Visual visual)
        {
            if (visual is GridViewCell)
                this.InitializeCustomCell((GridViewCell)visual);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                this.InitializeCustomFields((Visual)VisualTreeHelper.GetChild(visual, i));
            }
        }

        internal void Cell_EditCanceled(object sender, FieldCancelRoutedEventArgs e)
        {
            if(this.IsInEditMode)
            {
                this.IsInEditMode = false;
                e.Cancel = this.IsInEditMode;
            }
        }

        internal void Cell_ValidationPassed(object sender, FieldValidatingRoutedEventArgs e)
        {
            if (this.IsInEditMode)
            {
                if (!this.PerformValidation())
                {
                    e.ValidationResult = new ValidationResult(false, null);
                }
            }
        }

        internal void Cell_EditCommitted(object sender, FieldRoutedEventArgs e)
        {
            if (this.IsInEditMode)
            {
                this.SetOutOfEditMode();
            }

            bool wasUpdated = false;
            switch (this.ValidationMode)
            {
                case Core.ValidationMode.Cell:
                    // CommitEdit of the whole row names no field: its cells wrote their values as
                    // each was committed.
                    wasUpdated = e != null && ObjectDataBinder.SetValue(this.Record, e.Field.FieldDescriptor.UniqueName, e.NewValue);
                    break;
                case Core.ValidationMode.Row:
                    foreach (GridViewCell cell in this.Items)
                    {
                        wasUpdated |= ObjectDataBinder.SetValue(this.Record, cell.Field.FieldDescriptor.UniqueName, cell.Field.Value);
                        cell.RaiseEventEditEnded();
                    }
                    break;
            }
            this.RaiseEvent(new RecordRoutedEventArgs(this.Record, EditEndedEvent, this));
            
            int dataSourceIndex = ((DataRecord)this.Record).DataSourceIndex;
            if (wasUpdated)
            {
                if (dataSourceIndex == -1)
                {
                    this.AddToDataSource(((DataRecord)this.Record).Data);
                }

                if (!(this.Record.RecordManager.TableDefinition.DataSource is INotifyPropertyChanged) && !(this.Record.RecordManager.TableDefinition.DataSource is IBindingList))
                {
                    // now we explicitly add/update data if record data source does not notify.
                    if (dataSourceIndex == -1)
                    {
                        this.Record.RecordManager.AddNewRecord(((DataRecord)this.Record).Data, -1);
                    }
                    else
                    {
                        this.Record.RecordManager.UpdateRecord(((IDataRecord)this.Record).DataSourceIndex);
                    }
                }
                else
                {
                    IEditableObject editableObject = ((DataRecord)this.Record).Data as IEditableObject;
                    if (editableObject != null)
                    {
                        editableObject.EndEdit();
                    }
                    else
                    {
                        // Only an item from IBindingList.AddNew, made while notifications were
                        // suspended, needs its record here; the source told of any other new item.
                        IBindingList bindingList = this.Record.RecordManager.TableDefinition.DataSource as IBindingList;
                        if (dataSourceIndex == -1 && bindingList != null && bindingList.AllowNew)
                            this.Record.RecordManager.AddNewRecord(((DataRecord)this.Record).Data, -1);
                        else if (dataSourceIndex != -1)
                            this.Record.RecordManager.UpdateRecord(dataSourceIndex);
                    }
                }
            }

            if (this.Record != null)
                this.Record.RecordManager.SetNewDataItem(null);


            if (this is GridViewNewRow)
                this.Visibility = System.Windows.Visibility.Collapsed;
        }

        // A new item goes into its source once, unless already there (AddNew, or the
        // AddingNewDataItem handler); a notifying list then adds its record itself.
        private void AddToDataSource(object data)
        {
            System.Collections.IList list = this.Record.RecordManager.TableDefinition.DataSource as System.Collections.IList;
            System.Data.DataRow row = data as System.Data.DataRow;
            if (list != null && !list.Contains(data))
                list.Add(data);
            else if (row != null && row.RowState == System.Data.DataRowState.Detached)
                row.Table.Rows.Add(row);
        }

        internal void ResetTemplate()
        {
            ControlTemplate tempTemplate = this.Template;
            this.Template = null;
            this.Template = tempTemplate;
        }

        private void InitializeCustomCell(GridViewCell gridViewCell)
        {
            if (string.IsNullOrEmpty(gridViewCell.ColumnName))
                return;

            for (int i = 0; i < this.Record.Fields.Count; i++)
            {
                IDataFieldDescriptor descriptor = this.Record.Fields[i].FieldDescriptor;
                if (gridViewCell.ColumnName == descriptor.UniqueName)
                {
                    gridViewCell.Field = this.Record.Fields[i];
                    return;
                }
            }
        }

        private static object IsInEditModeChanging(DependencyObject row, object newValue)
        {
            GridViewRow rowAsGridViewRow = (GridViewRow)row;
            if ((bool)newValue == true)
            {
                return rowAsGridViewRow.RaiseCancelableEvent(PreviewEditStart);
            }
            else if (rowAsGridViewRow.suppressEditCancellingEvent == true)
            {
                return false;
            }
            else
            {
                return !rowAsGridViewRow.RaiseCancelableEvent(PreviewEditCancelEvent);
            }
        }

        private static void IsInEditModeChanged(DependencyObject row, DependencyPropertyChangedEventArgs e)
        {
            GridViewRow gridViewRow = (GridViewRow)row;
            GridViewRow.SynchronizeEditModeWithDataRecord(gridViewRow);

            GridViewItemsControl parent = gridViewRow.GetVisualParent<GridViewItemsControl>();
            if (parent != null)
            {
                if (gridViewRow.IsInEditMode)
                {
                    parent.RowInEditMode = gridViewRow;
                }
                else
                {
                    parent.RowInEditMode = null;
                }
            }
        }

        private static void SynchronizeEditModeWithDataRecord(GridViewRow gridViewRow)
        {
            if (gridViewRow.Record.IsInEditMode != gridViewRow.IsInEditMode)
            {
                //The record does not know about this condition so we must publish it to it.
                gridViewRow.Record.IsInEditMode = gridViewRow.IsInEditMode;
            }
        }

        private bool RaiseCancelableEvent(RoutedEvent routedEvent)
        {
            RecordCancelRoutedEventArgs cancelableEventArgs = new RecordCancelRoutedEventArgs(this.Record, routedEvent, this);
            this.RaiseEvent(cancelableEventArgs);

            if (cancelableEventArgs.Cancel == false)
            {
                return true;  //If the event is not canceled allow the change.
            }
            else
            {
                return false;  // disallow the change
            }
        }

        private bool PerformValidation()
        {
            RecordValidatingRoutedEventArgs previewValidateArgs = new RecordValidatingRoutedEventArgs(this.Record, PreviewValidateEvent, this);
            this.RaiseEvent(previewValidateArgs);
          
            // commit the edit values if the ValidationResult is not set or is valid:
            if (previewValidateArgs.ValidationResult == null || previewValidateArgs.ValidationResult.IsValid)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal void Cell_RequestEditStarting(object sender, FieldCancelRoutedEventArgs e)
        {
            if(!this.IsInEditMode)
            {   
                this.IsInEditMode = true;

                if(!this.IsInEditMode)
                {
                    e.Cancel = true;
                }
            }
        }

        private void Cell_EditStartingCanceled(object sender, FieldCancelRoutedEventArgs e)
        {
            this.SetOutOfEditMode();
        }

        private bool suppressEditCancellingEvent;

        private bool Row_RequestIsInEditModeChange(bool newValue)
        {
            if (newValue == this.IsInEditMode)
            {
                return newValue;
            }
            else 
            {
                this.IsInEditMode = newValue;
                return this.IsInEditMode;
            }
        }
    }
}
