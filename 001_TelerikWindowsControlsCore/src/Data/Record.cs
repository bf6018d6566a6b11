using System.ComponentModel;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.Core.Data.Grouping;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Base record type.
    /// </summary>
    public abstract class Record : INotifyPropertyChanged
    {
        internal delegate bool RequestIsInEditModeChangeHandler(bool newValue);

        internal event RequestIsInEditModeChangeHandler RequestIsInEditModeChange;

        private RecordManager recordManager;
        internal FieldCollection fields;
        private bool isInEditMode;
        private bool isSelected;
        private bool isCurrent;

        public bool IsAlternating
        {
            get
            {
                IDataRecord dataRecord = this as IDataRecord;

                if (dataRecord != null)
                    return !(dataRecord.GroupIndex % 2 == 0);
                else
                    return false;
            }
        }

        /// <summary>
        /// Indicates if the record is in edit mode.
        /// </summary>
        public bool IsInEditMode
        {
            get
            {
                return this.isInEditMode;
            }
            set
            {
                this.SynchronizeEditModeWithUIRecord(value);
            }
        }

        private void SynchronizeEditModeWithUIRecord(bool value)
        {
            if (value != this.isInEditMode)
            {
                // The request could be ignored so we should not set the value to true
                bool returnedValue = this.OnRequestIsInEditModeChange(value);

                if (returnedValue == value)
                {
                    this.isInEditMode = value;

                    this.OnPropertyChanged(new PropertyChangedEventArgs("IsInEditMode"));
                }
            }
        }

        private bool OnRequestIsInEditModeChange(bool value)
        {
            if (this.RequestIsInEditModeChange != null)
            {
                return this.RequestIsInEditModeChange(value);
            }
            else
            {
                // editing is not supported without the UI
                return value;
            }
        }

        /// <summary>
        /// Gets the field collection of this record.
        /// </summary>
        /// <value>The field collection.</value>
        public FieldCollection Fields
        {
            get
            {
                if (this.fields == null)
                    this.fields = new FieldCollection(this);

                return fields;
            }
        }

        /// <summary>
        /// Gets or sets the record manager.
        /// </summary>
        /// <value>The record manager.</value>
        public RecordManager RecordManager
        {
            get
            {
                return this.recordManager;
            }
            set
            {
                if (this.recordManager != value)
                {
                    this.recordManager = value;
                    this.OnRecordManagerChanged();
                }
            }
        }

        internal virtual object GetDataElement()
        {
            return null;
        }

        internal virtual AggregateResult GetAggregateResult(Telerik.Windows.Controls.Core.Data.Grouping.AggregateFunction function)
        {
            object aggregateValue = ObjectDataBinder.GetValue(this, function.SourceField);
            return new Telerik.Windows.Controls.Core.Data.Grouping.AggregateResult(aggregateValue, 1, function.Caption, function.Name);
        }

        internal virtual void ResetFields()
        {
            this.fields = null;
        }

        internal static DataRecord CreateRecord(object data)
        {
            return new DataRecord { Data = data };
        }

        internal static ExpandableDataRecord CreateExpanderRecord(object data)
        {
            return new ExpandableDataRecord { Data = data };
        }

        /// <summary>
        /// Called when the record manager has changed.
        /// </summary>
        protected virtual void OnRecordManagerChanged()
        {        
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {    
            if (PropertyChanged != null)
                PropertyChanged(this, e);

            if (e.PropertyName == "IsSelected")
            {
                if (this.IsSelected)
                    this.RecordManager.Selection.SelectedRecords.Add(this);
                else
                    this.RecordManager.Selection.SelectedRecords.Remove(this);
            }
        }

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        public bool IsCurrent
        {
            get { return this.isCurrent; }
            set
            {
                this.isCurrent = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("IsCurrent"));
            }
        }

        /// <summary>
        /// Gets or sets the parent group.
        /// </summary>
        /// <value>The parent group.</value>
        public GroupRecord ParentGroup { get; set; }
    }
}
