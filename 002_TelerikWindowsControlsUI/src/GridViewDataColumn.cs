/*
 * Describes a grid column bound to one data field: its type, unique name, format string,
 * visibility, editor settings and width behaviour. Editor settings are created from the owning
 * grid once both Owner and DataType are known, so whichever of the two is set last triggers the
 * creation. Settings that were already assigned are kept. Changing the format string rebuilds the
 * owner's column collection. Width changes come from drag deltas or from an auto-fit pass, and
 * both report the change to the owner's items control.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    public class GridViewDataColumn : GridViewColumn, IDataFieldDescriptor
    {
        /// <summary>
        /// Identifies the <see cref="EditorSettings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditorSettingsProperty = DependencyProperty.Register("EditorSettings", typeof(IEditorSettings), typeof(GridViewColumn), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(GridViewDataColumn), new UIPropertyMetadata(true));

        public static readonly DependencyProperty AutofitWidthProperty = DependencyProperty.Register("AutofitWidth", typeof(double), typeof(GridViewDataColumn), new UIPropertyMetadata((double)0));

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="GridViewDataColumn"/> is visible or not.
        /// </summary>
        public bool IsVisible
        {
            get { return (bool)this.GetValue(IsVisibleProperty); }
            set { this.SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="IEditorSettings"/> property.
        /// </summary>
        public IEditorSettings EditorSettings
        {
            get { return (IEditorSettings)this.GetValue(EditorSettingsProperty); }
            set { this.SetValue(EditorSettingsProperty, value); }
        }

        public double AutofitWidth
        {
            get { return (double)this.GetValue(AutofitWidthProperty); }
            set { this.SetValue(AutofitWidthProperty, value); }
        }

        internal GridViewDataControl Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                if (this.owner == value)
                {
                    return;
                }

                this.owner = value;
                this.InitializeEditorSettings();
            }
        }

        /// <summary>
        /// Gets or sets the type of the data.
        /// </summary>
        public Type DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                if (this.dataType == value)
                {
                    return;
                }

                this.dataType = value;
                this.InitializeEditorSettings();
            }
        }

        private void InitializeEditorSettings()
        {
            // Both inputs are needed: CreateEditorSettings takes the data type, and the owner is
            // how the grid is found.
            if (this.Owner == null || this.DataType == null)
            {
                return;
            }

            RadGridView parentGrid = null;

            // An owner with a ParentRow takes its settings from that row's ParentRadGridView.
            // Otherwise the owner itself must be a RadGridView; if it is neither, parentGrid stays
            // null and no settings are created.
            if (this.Owner.ParentRow != null)
            {
                parentGrid = this.Owner.ParentRow.ParentRadGridView;
            }
            else
            {
                parentGrid = this.Owner as RadGridView;
            }

            // Settings that were set explicitly, or copied in by Clone, are never replaced here.
            if (parentGrid != null && this.EditorSettings == null)
            {
                this.EditorSettings = parentGrid.CreateEditorSettings(this.DataType);
            }
        }

        /// <summary>
        /// Gets or sets the unique name.
        /// </summary>
        public string UniqueName { get; set; }

        /// <summary>
        /// Gets or sets the data format string.
        /// </summary>
        public string DataFormatString
        {
            get
            {
                return this.dataFormatString;
            }
            set
            {
                this.dataFormatString = value;
                // Before the column has an owner there is no collection to rebuild, so the value
                // is only stored.
                if (this.Owner != null)
                { //Force update to display Column Header with new data format
                    this.SyncColumns();
                }
            }
        }

        internal void ResizeColumnWidth(double horizontalChange, bool resizedByUI)
        {
            // An absolute width adds the delta and is clamped at 0. For example, 100 px dragged by
            // -130 becomes 0.
            if (this.Width.IsAbsolute)
                this.Width = new GridLength(Math.Max(0, this.Width.Value + horizontalChange));
            else
            {
                // A star width is converted to pixels first, so the column ends up absolute: 2*
                // with a 50 px star unit and +10 becomes 110 px. An auto width is left alone but
                // is still reported when resizedByUI is true.
                if (this.Width.IsStar)
                {
                    var valueInPixels = this.Width.Value * this.StarUnitSizeInPixels;
                    this.Width = new GridLength(Math.Max(0, valueInPixels + horizontalChange));
                }
            }
            if (resizedByUI)
                this.OnColumnResizedByUser(horizontalChange);
        }

        private void SyncColumns()
        {
            // The same column objects are copied out, cleared and re-added while notifications are
            // suspended. Reset is then called once, so views see the collection refresh even
            // though the columns themselves have not changed.
            var columns = (GridViewColumnCollection)this.Owner.RecordManager.FieldDescriptors;
            GridViewColumn[] temp = new GridViewColumn[columns.Count];
            columns.CopyTo(temp, 0);
            columns.SuspendNotifications();

            columns.Clear();
            columns.AddRange(temp);
            columns.ResumeNotifications();
            columns.Reset();
        }

        private Type dataType;
        private bool isAutoGenerated;
        private GridViewDataControl owner;
        string dataFormatString;

        /// <summary>
        /// Gets a value indicating whether data descriptor is generated from underlying data type.
        /// </summary>
        public bool IsAutoGenerated
        {
            get
            {
                return this.isAutoGenerated;
            }
            set
            {
                this.isAutoGenerated = value;
            }
        }

        /// <summary>
        /// Gets whether the Field (Property) is sortable.
        /// </summary>
        /// <returns><c>True</c> if the Field/Property can hold only sortable items.</returns>
        public bool CanSort()
        {
            return FieldDescriptor.CanSort(this.DataType);
        }

        public override object Clone()
        {
            // The clone has no owner yet, so setting DataType or DataFormatString here neither
            // creates editor settings nor rebuilds columns. The same EditorSettings object is
            // assigned rather than copied, and Clone(clone) handles the inherited column state.
            GridViewDataColumn clone = new GridViewDataColumn();
            clone.EditorSettings = this.EditorSettings;
            clone.DataType = this.DataType;
            clone.UniqueName = this.UniqueName;
            clone.DataFormatString = this.DataFormatString;
            clone.IsVisible = this.IsVisible;

            return this.Clone(clone);
        }

        internal void SetAutofitWidth(double maxChildWidth)
        {
            // This is called once per measured child and keeps the largest value. For example,
            // children of 80, 120 and 95 leave AutofitWidth at 120.
            if (this.AutofitWidth < maxChildWidth)
            {
                this.AutofitWidth = maxChildWidth;
            }
        }

        internal void PerformAutoFit()
        {
            double diff;
            // diff is how many pixels the column grows. With AutofitWidth 120, a 1* column with a
            // 60 px star unit gives 60, and an absolute 100 px column gives 20.
            if (this.Width.IsStar)
            {
                diff = this.AutofitWidth - this.Width.Value * this.StarUnitSizeInPixels;
            }
            else
            {
                diff = this.AutofitWidth - this.Width.Value;
            }
            // The column becomes absolute at the auto-fit width, and the items control is given
            // the delta rather than the new width.
            this.Width = new GridLength(this.AutofitWidth);
            this.Owner.ItemsControl.UpdateVisibleColumnWidth(diff, false);
        }

        internal void OnColumnResizedByUser(double horizontalChange)
        {
            // Finds this column's index among the owner's field descriptors by reference, so the
            // column has to be in that list.
            int i = 0;
            while (this.Owner.FieldDescriptors[i] != this)
            {
                i++;
            }
            // In Fill mode the items control refits the columns from index i to the available
            // width before the visible width is updated with the delta.
            if (this.Owner.ColumnsWidthMode == ColumnsWidthMode.Fill)
            {
                if (this.Owner.ItemsControl != null)
                {
                    this.Owner.ItemsControl.FitColumnsToAvailableWidth(i);
                }
            }
            this.Owner.ItemsControl.UpdateVisibleColumnWidth(horizontalChange, false);
        }
    }
}
