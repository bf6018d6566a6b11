namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    using System;
    #region Namespaces.

    using System.ComponentModel;

    #endregion

    internal class AggregateResultPropertyDescriptor : PropertyDescriptor
    {
        #region Constructors

        public AggregateResultPropertyDescriptor(string propertyName)
            : base(propertyName, new Attribute[0])
        {
        }

        #endregion

        public override bool SupportsChangeEvents
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// When overridden in a derived class, returns whether resetting an object changes its value.
        /// </summary>
        /// <param name="component">The component to test for reset capability.</param>
        /// <returns>
        /// true if resetting the component changes its value; otherwise, false.
        /// </returns>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Gets the component type to which the property applies.
        /// </summary>
        /// <returns>
        /// The type of the property.
        /// </returns>
        public override Type ComponentType
        {
            get
            {
                return typeof(GroupRecord);
            }
        }

        public override object GetValue(object component)
        {
            return (component as GroupRecord).GetAggregateResult(this.Name);
        }

        /// <summary>
        /// Gets a value indicating whether this property is read-only.
        /// </summary>
        /// <returns>
        /// true if the property is read-only; otherwise, false.
        /// </returns>
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Type"/> that represents the type of the property.
        /// </returns>
        public override Type PropertyType
        {
            get
            {
                return typeof(string);
            }
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }
}
