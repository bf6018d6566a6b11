/*
 * A property descriptor that exposes the element itself rather than one of its members. Both the
 * component type and the property type are the type given to the constructor, and the descriptor
 * is named from a resource string.
 */
using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Core.Data
{
    internal class FakePropertyDescriptor : PropertyDescriptor
    {
        private Type type;

        /// <summary>
        /// The base constructor receives null attributes, so the descriptor carries no attributes.
        /// </summary>
        internal FakePropertyDescriptor(Type type) : base(SR.GetString("FakeProperty"), null)
        {
            this.type = type;
        }

        public override Type ComponentType
        {
            get
            {
                return this.type;
            }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get
            {
                return this.type;
            }
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override object GetValue(object component)
        {
            // Returns the object passed in unchanged; no member lookup takes place.
            return component;
        }

        public override void ResetValue(object component)
        {
            component = null;
        }

        public override void SetValue(object component, object value)
        {
            component = value;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }
}
