using System.ComponentModel;

namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    /// <summary>
    /// Describes a record of the result in a group after a calculation has been performed.
    /// </summary>
    public class AggregateResult : INotifyPropertyChanged
    {
        private object aggregateValue;
        private string caption;
        private string functionName;
        private int itemCount;

        /// <summary>
        /// Occurs when a property of the <see cref="AggregateResult"/> instance changes value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateResult"/> class.
        /// </summary>
        public AggregateResult(object value, int count, string caption, string function)
        {
            this.aggregateValue = value;
            this.Caption = caption;
            this.itemCount = count;
            this.functionName = function;
        }
        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public object Value
        {
            get
            {
                return this.aggregateValue;
            }
            set
            {
                this.aggregateValue = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Value"));
            }
        }
        /// <summary>
        /// Gets or sets the item number.
        /// </summary>
        public int ItemCount
        {
            get
            {
                return this.itemCount;
            }
            set
            {
                this.itemCount = value;
            }
        }
        /// <summary>
        /// Gets or sets the Caption.
        /// </summary>
        public string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Caption"));
            }
        }
        /// <summary>
        /// Gets the FunctionName.
        /// </summary>
        public string FunctionName
        {
            get
            {
                return this.functionName;
            }
        }
        /// <summary>
        /// Returns a string that represents the Value,
        /// </summary>
        /// <returns>A string that represents the <see cref="AggregateResult.Value"/></returns>
        public override string ToString()
        {
            return System.Convert.ToString(this.Value, System.Globalization.CultureInfo.CurrentCulture);
        }
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
    }
}
