namespace Telerik.Windows.Controls.Core.Data
{
    using System;
    #region Namespaces.

    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlTypes;

    #endregion

    /// <summary>
    /// Represents a property descriptor that exposes a <see cref="DataColumn"/> as a property of a <see cref="DataRowView"/>.
    /// </summary>
    internal sealed class DataFieldPropertyDescriptor : PropertyDescriptor
    {
        #region Fields

        private DataColumn fieldDescriptor;

        #endregion

        #region Ctor.

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFieldPropertyDescriptor"/> using a <see cref="DataColumn"/> instance.
        /// </summary>
        /// <param name="dataColumn">The <see cref="DataColumn"/> instance.</param>
        internal DataFieldPropertyDescriptor(DataColumn dataColumn)
            : base(dataColumn.ColumnName, null)
        {
            this.fieldDescriptor = dataColumn;
        }
        #endregion

        #region Properties

        public override AttributeCollection Attributes
        {
            get
            {
                //// design-time DataSet cells might be lists of other rows
                //// we need to set this to prevent them from being expanded in the property grid
                if (typeof(IList).IsAssignableFrom(this.PropertyType))
                {
                    Attribute[] newAttribs = new Attribute[base.Attributes.Count + 1];
                    base.Attributes.CopyTo(newAttribs, 0);
                    newAttribs[newAttribs.Length - 1] = new ListBindableAttribute(false);
                    return new AttributeCollection(newAttribs);
                }
                else
                {
                    return base.Attributes;
                }
            }
        }

        /// <summary>
        /// Gets the field descriptor of the property.
        /// </summary>
        internal DataColumn FieldDescriptor
        {
            get { return this.fieldDescriptor; }
        }

        /// <summary>
        /// Gets the type of the component this property is bound to.
        /// </summary>
        public override Type ComponentType
        {
            get { return typeof(DataRowView); }
        }

        /// <summary>
        /// Gets a value indicating whether the property should be browsable by the designer.
        /// </summary>
        public override bool IsBrowsable
        {
            get
            {
                if (this.fieldDescriptor.ColumnMapping != MappingType.Hidden)
                {
                    return base.IsBrowsable;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets whether this property is read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return this.fieldDescriptor.ReadOnly; }
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        public override Type PropertyType
        {
            get { return this.fieldDescriptor.DataType; }
        }
        #endregion

        #region virtual methods

        /// <summary>
        /// When overridden in a derived class, returns whether resetting an object changes its value.
        /// </summary>
        /// <param name="component">The component to test for reset capability.</param>
        /// <returns>true if resetting the component changes its value; otherwise, false.</returns>
        public override bool CanResetValue(object component)
        {
            DataRowView dataRow = (DataRowView)component;

            if (!DataTableExtensions.IsSqlType(this.fieldDescriptor))
            {
                return dataRow.GetColumnValue(this.fieldDescriptor) != DBNull.Value;
            }

            return !IsObjectNull(dataRow.GetColumnValue(this.fieldDescriptor));
        }

        /// <summary>
        /// When overridden in a derived class, gets the current value of the property on a component.
        /// </summary>
        /// <param name="component">The component with the property for which to retrieve the value.</param>
        /// <returns>The value of a property for a given component.</returns>
        public override object GetValue(object component)
        {
            DataRowView dataRow = (DataRowView)component;

            return dataRow.GetColumnValue(this.fieldDescriptor);
        }

        /// <summary>
        /// When overridden in a derived class, resets the value for this property of the component to the default value.
        /// </summary>
        /// <param name="component">The component with the property value that is to be reset to the default value.</param>
        public override void ResetValue(object component)
        {
            DataRowView dataRow = (DataRowView)component;

            dataRow.SetColumnValue(this.fieldDescriptor, DBNull.Value);
        }

        /// <summary>
        /// When overridden in a derived class, sets the value of the component to a specified value.
        /// </summary>
        /// <param name="component">The component with the property value that is to be set.</param>
        /// <param name="value">The new value.</param>
        public override void SetValue(object component, object value)
        {
            DataRowView dataRow = (DataRowView)component;

            dataRow.SetColumnValue(this.fieldDescriptor, value);

            this.OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>
        /// Determines a value indicating whether the value of this property needs to be persisted. 
        /// </summary>
        /// <param name="component">The component with the property to be examined for persistence.</param>
        /// <returns>true if the property should be persistent; otherwise, false.</returns>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
        #endregion

        #region other methods

        public override bool Equals(object other)
        {
            if (other is DataFieldPropertyDescriptor)
            {
                DataFieldPropertyDescriptor otherDescriptor = (DataFieldPropertyDescriptor)other;

                return otherDescriptor.FieldDescriptor == this.FieldDescriptor;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.FieldDescriptor.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified object is null.
        /// </summary>
        /// <param name="value">The object.</param>
        /// <returns>
        /// 	<c>true</c> if null; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsObjectNull(object value)
        {
            if (value != null && DBNull.Value != value)
            {
                return IsObjectSqlNull(value);
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified object is null.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the specified value is sql null; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsObjectSqlNull(object value)
        {
            INullable nullable = value as INullable;

            if (nullable != null)
            {
                return nullable.IsNull;
            }

            return false;
        }
        #endregion
    }
}
