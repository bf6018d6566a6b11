namespace Telerik.Windows.Controls.Core.Data
{
    using System;
    #region Namespaces.

    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Windows.Data;
    using System.Xml;
    using Telerik.Windows.Controls.Core.Data.Grouping;

    #endregion

    /// <summary>
    /// Represents a description that is used for grouping by property.
    /// </summary>
    public class RadGroupDescription : PropertyGroupDescription
    {
        private List<AggregateFunction> aggregateFunctions;
        private PropertyDescriptorCollection properties;
        private Type propertiesType;
        private PropertyChangedEventHandler propertyChanged;
        private ListSortDirection sortDirection;
        private RadGroupDescription parentGroupDescription;

        #region Properties

        /// <summary>
        /// Participates in notifying when properties change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the way the groups for this <see cref="RadGroupDescription"/> should be sorted.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return this.sortDirection; }
            set { this.sortDirection = value; }
        }

        internal RadGroupDescription ParentGroupDescription
        {
            get { return this.parentGroupDescription; }
            set { this.parentGroupDescription = value; }
        }

        /// <summary>
        /// Collection of aggregate functions that apply to the group. 
        /// </summary>
        public IList<AggregateFunction> AggregateFunctions
        {
            get
            {
                if (this.aggregateFunctions == null)
                {
                    this.aggregateFunctions = new List<AggregateFunction>();
                }

                return this.aggregateFunctions;
            }
        }

        /// <summary>
        /// Gets the inherited aggregate functions, from the current <see cref="RadGroupDescription"/>
        /// and all its parents.
        /// </summary>
        public IList<AggregateFunction> InheritedAggregateFunctions
        {
            get
            {
                List<AggregateFunction> allAggregates = new List<AggregateFunction>();

                if (this.ParentGroupDescription != null)
                {
                    allAggregates.AddRange(this.ParentGroupDescription.InheritedAggregateFunctions);
                }

                allAggregates.AddRange(this.AggregateFunctions);

                return allAggregates;
            }
        }

        #endregion
        #region Ctor.

        /// <summary>
        /// Initializes a new instance of the <see cref="RadGroupDescription" /> class. 
        /// </summary>
        /// <param name="propertyName">The name of the property that is the basis of the grouping.</param>
        public RadGroupDescription(string propertyName)
            : this(propertyName, ListSortDirection.Ascending)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadGroupDescription" /> class. 
        /// </summary>
        /// <param name="propertyName">The name of the property that is the basis of the grouping.</param>
        /// <param name="sortDirection">The way the groups should be sorted.</param>
        public RadGroupDescription(string propertyName, ListSortDirection sortDirection)
            : base(propertyName)
        {
            this.SortDirection = sortDirection;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadGroupDescription" /> class. 
        /// </summary>
        /// <param name="propertyName">The name of the property that is the basis of the grouping.</param>
        /// <param name="sortDirection">The way the groups should be sorted.</param>
        /// <param name="converter">The converter that is used to convert the property of the item being grouped.</param>
        /// <param name="stringComparison">The comparison method that is used when comparing the property of the item being grouped.</param>
        public RadGroupDescription(string propertyName, ListSortDirection sortDirection, IValueConverter converter, StringComparison stringComparison)
            : base(propertyName, converter, stringComparison)
        {
            this.SortDirection = sortDirection;
        }

        #endregion

        #region Protected methods.

        /// <summary>
        /// Called when any property is changed in <see cref="RadGroupDescription" />.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, e);
            }
        }
        #endregion

        #region Implementation methods

        /// <summary>
        /// Returns the name of the grouping on a particular item and a particular level.
        /// </summary>
        /// <param name="item">The item to get the group name for.</param>
        /// <param name="level">The grouping level.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The group name of the item.</returns>
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            object name;
            if (item is DataRowView)
            {
                name = (item as DataRowView)[this.PropertyName];
            }
            else if (item is XmlNode)
            {
                name = (item as XmlNode)[this.PropertyName].InnerText;
            }
            else
            {
                if (this.properties == null || this.propertiesType != item.GetType())
                {
                    this.properties = TypeDescriptor.GetProperties(item);
                    this.propertiesType = item.GetType();
                }

                name = this.properties[this.PropertyName].GetValue(item);
            }

            return this.Converter != null ? this.Converter.Convert(name, typeof(object), level, culture) : name;
        }
        #endregion
    }
}
