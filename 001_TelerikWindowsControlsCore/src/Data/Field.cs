/*
 * Holds one cell value of a record, resolved once when the field is built, and guards its
 * edit-mode flag behind a request that listeners can veto. The constructor reads the value through
 * the descriptor's unique name, choosing null, the name itself, the header text or the bound data
 * depending on the record. Setting IsInEditMode asks the RequestIsInEditModeChange subscribers
 * first, and state changes and PropertyChanged is raised only when they agree.
 */
namespace Telerik.Windows.Controls.Core.Data
{
    using System.ComponentModel;

    public class Field : INotifyPropertyChanged
    {
        private const string NotSupportedExceptionString = "Data type does not support CompareTo.";

        private bool isContentValid = true;

        /// <summary>
        /// A handler receives the requested edit state and returns the state it allows; returning
        /// the opposite value rejects the change.
        /// </summary>
        internal delegate bool RequestIsInEditModeChangeHandler(bool newValue);

        private RequestIsInEditModeChangeHandler onRequestIsInEditModeChange;

        internal event RequestIsInEditModeChangeHandler RequestIsInEditModeChange
        {            
            add
            {
                onRequestIsInEditModeChange += value;
            }
            remove
            {
                onRequestIsInEditModeChange -= value;
            }
        }

        internal bool IsContentValid
        {
            get
            {
                return this.isContentValid;
            }
            set
            {
                isContentValid = value;
            }
        }


        private bool isInEditMode;
        
        public bool IsInEditMode
        {
            get
            {
                return this.isInEditMode;
            }
            set
            {
                this.SynchronizeEditModeWithUICell(value); 
            }
        }

        /// <summary>
        /// this method send a request notification when the isEditMode is changed so when bypass the SynchronizeEditModeWithContainer
        /// </summary>
        /// <param name="value"></param>
        private void SynchronizeEditModeWithUICell(bool value)
        {
            // Setting the current value again does nothing: no request goes out and no
            // PropertyChanged is raised.
            if (value != isInEditMode)
            {
                bool validValue = OnRequestIsInEditModeChange(value);
                // With several subscribers only the last handler's return value is seen, as for
                // any multicast delegate, so that handler alone decides whether the change is
                // kept.
                if (validValue == value)
                {
                    this.isInEditMode = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("IsInEditMode"));
                }
            }
        }

        private bool OnRequestIsInEditModeChange(bool value)
        {

            if (this.onRequestIsInEditModeChange != null)
            {
                return this.onRequestIsInEditModeChange(value);
            }
            else
            {
                // With no subscriber every request is granted.
                return value;
            }
        }

        /// <summary>
        /// Its setter raises no PropertyChanged, so bindings are not told when the value is
        /// replaced after construction.
        /// </summary>
        public object Value { get; set; }

        private Record record;

        public Record Record
        {
            get { return record; }
        }

        private IDataFieldDescriptor fieldDescriptor;
        public IDataFieldDescriptor FieldDescriptor
        {
            get { return fieldDescriptor; }
        }
        
        public Field(Record record, IDataFieldDescriptor fieldDescriptor)
        {
            this.record = record;
            this.fieldDescriptor = fieldDescriptor;
            this.isContentValid = true;
            this.GetFieldValue();
        }

        /// <summary>
        /// Order matters: an empty unique name wins over everything, so even a header record then
        /// gets null; a missing record yields the unique name itself, and only a real data record
        /// reaches ObjectDataBinder.
        /// </summary>
        private void GetFieldValue()
        {
            if (string.IsNullOrEmpty(fieldDescriptor.UniqueName))
            {
                this.Value = null;
            }
            else if (this.record == null)
            {
                this.Value = fieldDescriptor.UniqueName;
            }
            else if (this.record is HeaderRecord)
            {
                this.Value = fieldDescriptor.HeaderText;
            }
            else
                this.Value = ObjectDataBinder.GetValue(this.Record, fieldDescriptor.UniqueName);
        }

        #region INotifyPropertyChanged Members

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
