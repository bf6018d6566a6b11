using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Defines a filter that can be attached to a MasterRecord to control which of its child records are to be displayed.
    /// </summary>
    public interface IHierarchyFilter
    {
        /// <summary>
        /// Initializes the filter with the values for the master records.
        /// </summary>
        /// <param name="data">A reference to the data coollection that holds the original objects.</param>
        /// <param name="properties">Description of the properties of the original objects.</param>
        /// <param name="masterRecordValues">The list with the values of the properties for which the filter is to be applied.</param>
        /// <param name="relationFieldNames">A collection of name pairs for properties in the master and child objects which are to be used for filtering.</param>
        void Initialize(IEnumerable data, PropertyDescriptorCollection properties, RadCollection<object> masterRecordValues, FieldDescriptorNamePairCollection relationFieldNames);

        /// <summary>
        /// Creates a collection containing the objects that represent the filtered data.
        /// </summary>
        /// <returns>The filtered collection.</returns>
        IEnumerable FilteredCollection();
    }
}
