namespace Telerik.Windows.Controls.Core.Data
{
    using System;
    using System.ComponentModel;
    using System.Data;

    /// <summary>
    /// Provides a custom DataRelation's name for the nested DataTable.
    /// </summary>
    internal sealed class DataRelationPropertyDescriptor : PropertyDescriptor
    {
        private DataRelation relation;

        internal DataRelationPropertyDescriptor(DataRelation dataRelation)
            : base(dataRelation.RelationName, null)
        {
            this.relation = dataRelation;
        }

        /// <summary>
        /// Not in use.
        /// </summary>
        public override Boolean CanResetValue(Object component)
        {
            return false;
        }

        /// <summary>
        /// Tests whether the passed object is equal to the current DataRelationPropertyDescriptor.
        /// </summary>
        /// <param name="other">Object to test whether is equal to the currect DataRelationPropertyDescriptor.</param>
        /// <returns>True if the object tested is equal to the current DataRelationPropertyDescriptor, otherwise returns false.</returns>
        public override Boolean Equals(Object other)
        {
            if (other is DataRelationPropertyDescriptor)
            {
                DataRelationPropertyDescriptor relationDescriptor = (DataRelationPropertyDescriptor)other;
                return (relationDescriptor.Relation == this.Relation);
            }
            return false;
        }

        /// <summary>
        /// Gets the hashcode from the Relation property.
        /// </summary>
        /// <returns>The current object hashcode.</returns>
        public override Int32 GetHashCode()
        {
            return this.Relation.GetHashCode();
        }

        /// <summary>
        /// Returns the value of the child DataView generated from the DataRelation.
        /// </summary>
        /// <param name="component">DataRowView, the context.</param>
        /// <returns>Object that represents the DataView related to the object.</returns>
        public override Object GetValue(Object component)
        {
            DataRowView row = (DataRowView)component;

            return row.CreateChildView(this.relation);
        }

        /// <summary>
        /// Not in use.
        /// </summary>
        public override void ResetValue(Object component)
        {
        }

        /// <summary>
        /// Not in use.
        /// </summary>
        public override void SetValue(Object component, Object value)
        {
        }

        /// <summary>
        /// Not in use.
        /// </summary>
        public override Boolean ShouldSerializeValue(Object component)
        {
            return false;
        }

        /// <summary>
        /// Gets the type of the component this property is bound to.
        /// </summary>
        public override Type ComponentType
        {
            get
            {
                return typeof(DataRowView);
            }
        }

        /// <summary>
        /// Not in use.
        /// </summary>
        public override Boolean IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                return typeof(IBindingList);
            }
        }

        /// <summary>
        /// Gets the DataRelation that is behind this property.
        /// </summary>
        internal DataRelation Relation
        {
            get
            {
                return this.relation;
            }
        }
    }
}
