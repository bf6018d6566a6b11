/*
 * Bundles the element type of a list with the property descriptors used to read that type's
 * members, so both can be passed around as one value. Both are stored as given by the constructor
 * and can be replaced later through the setters. Nothing keeps them consistent, so a descriptor
 * collection for a different type is accepted.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// A helper element that encapsulates information about a type of element in a <see cref="System.Collections.IList"/>
    /// </summary>
    public class ListTypeData
    {
        private PropertyDescriptorCollection propertyDescriptors;
        private Type itemType;

        /// <summary>
        /// Initializes a new instance of a <see cref="ListTypeData"/> object.
        /// </summary>
        /// <param name="propertyDescriptors">The <see cref="PropertyDescriptorCollection">PropertyDescriptorCollection</see>
        /// of the element type.</param>
        /// <param name="itemType"> The <see cref="Type"/> of the element.</param>
        public ListTypeData(PropertyDescriptorCollection propertyDescriptors, Type itemType)
        {
            // The collection reference is stored, not copied, so later changes to it are visible
            // through PropertyDescriptors; a null collection or type is also accepted.
            this.propertyDescriptors = propertyDescriptors;
            this.itemType = itemType;
        }

        /// <summary>
        /// Gets or sets a <see cref="PropertyDescriptorCollection">PropertyDescriptorCollection</see>
        /// of the element type.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public PropertyDescriptorCollection PropertyDescriptors
        {
            get { return this.propertyDescriptors; }
            set { this.propertyDescriptors = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Type"/> of the element.
        /// </summary>
        public Type ItemType
        {
            get { return this.itemType; }
            set { this.itemType = value; }
        }
    }
}
