namespace Telerik.Windows.Controls.Core.Data
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using System.Xml.Schema;

    /// <summary>
    /// Provides a property descriptor for a child element or an attribute of an <see cref="XmlNode"/>.
    /// </summary>
    public class XmlNodePropertyDescriptor : PropertyDescriptor
    {
        private string displayName;
        private bool isAttribute;
        private bool isReadOnly;
        private IXmlSchemaInfo schema;
        private Type type;

        /// <summary>
        /// Gets the component type to which the property applies.
        /// </summary>
        /// <returns>The type of the property.</returns>
        public override Type ComponentType
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Gets the name that can be displayed in a window, such as a Properties window.
        /// </summary>
        /// <returns>The name to display for the property.</returns>
        public override string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this property is read-only.
        /// </summary>
        /// <returns>true if the property is read-only; otherwise, false.</returns>
        public override bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
        }

        /// <summary>
        /// Gets the type of the property.
        /// </summary>
        /// <returns>A <see cref="Type"/> that represents the type of the property.</returns>
        public override Type PropertyType
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Gets the schema information about the node.
        /// </summary>
        /// <returns>An <see cref="IXmlSchemaInfo"/> that contains information about the node.</returns>
        public IXmlSchemaInfo SchemaInfo
        {
            get
            {
                return this.schema;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlNodePropertyDescriptor"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        [SuppressMessage("Microsoft.Design", "CA1059:MembersShouldNotExposeCertainConcreteTypes", MessageId = "System.Xml.XmlNode")]
        public XmlNodePropertyDescriptor(XmlNode node)
            : base(node.Name, null)
        {
            this.isAttribute = node is XmlAttribute;
            this.isReadOnly = node.IsReadOnly;
            this.schema = node.SchemaInfo;
            this.displayName = node.LocalName;

            if (node.HasChildNodes && (node.ChildNodes.Count > 1 || (node.ChildNodes.Count == 1 && node.FirstChild is XmlElement)))
            {
                this.type = typeof(IEnumerable);
            }
            else
            {
                if (this.schema != null)
                {
                    if (this.schema.MemberType != null && this.schema.MemberType.Datatype != null)
                    {
                        this.type = this.schema.MemberType.Datatype.ValueType;
                    }

                    if (this.type == null && this.schema.SchemaType != null && this.schema.SchemaType.Datatype != null)
                    {
                        this.type = this.schema.SchemaType.Datatype.ValueType;
                    }
                }

                if (this.type == null)
                {
                    this.type = typeof(string);
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, returns whether resetting an object changes its value.
        /// </summary>
        /// <param name="component">The component to test for reset capability.</param>
        /// <returns>true if resetting the component changes its value; otherwise, false.</returns>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// When overridden in a derived class, returns the current value of the property on a component.
        /// </summary>
        /// <param name="component">The component with the property for which to retrieve the value.</param>
        /// <returns>The value of a property for a given component.</returns>
        /// <exception cref="ArgumentException">Thrown if the <c>component</c> specified is not an <see cref="XmlNode"/>.</exception>
        public override object GetValue(object component)
        {
            XmlNode node = component as XmlNode;
            if (node == null)
            {
                throw new ArgumentException("component must be an XMLNode");
            }

            string value = null;
            if (this.isAttribute)
            {
                XmlNode attrib = node.Attributes.GetNamedItem(this.Name);
                if (attrib == null)
                {
                    return null;
                }

                value = attrib.InnerText;
            }
            else
            {
                for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
                {
                    if (child.Name == this.Name)
                    {
                        if (this.type == typeof(IEnumerable))
                        {
                            return child.ChildNodes;
                        }
                        else
                        {
                            value = child.InnerText;
                        }

                        break;
                    }
                }
            }

            if (this.type != typeof(string) && value != null)
            {
                object result = this.GetValueFromString(value);
                if (result != null)
                {
                    return result;
                }
            }

            return value;
        }

        /// <summary>
        /// Returns a boxed strong-type from a string.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <returns>A boxed strong-typed value.</returns>
        private object GetValueFromString(string value)
        {
            if (this.type == typeof(bool))
            {
                return XmlConvert.ToBoolean(value);
            }
            else if (this.type == typeof(byte))
            {
                return XmlConvert.ToByte(value);
            }
            else if (this.type == typeof(char))
            {
                return XmlConvert.ToChar(value);
            }
            else if (this.type == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
            }
            else if (this.type == typeof(decimal))
            {
                return XmlConvert.ToDecimal(value);
            }
            else if (this.type == typeof(double))
            {
                return XmlConvert.ToDouble(value);
            }
            else if (this.type == typeof(Guid))
            {
                return XmlConvert.ToGuid(value);
            }
            else if (this.type == typeof(short))
            {
                return XmlConvert.ToInt16(value);
            }
            else if (this.type == typeof(int))
            {
                return XmlConvert.ToInt32(value);
            }
            else if (this.type == typeof(long))
            {
                return XmlConvert.ToInt64(value);
            }
            else if (this.type == typeof(sbyte))
            {
                return XmlConvert.ToSByte(value);
            }
            else if (this.type == typeof(float))
            {
                return XmlConvert.ToSingle(value);
            }
            else if (this.type == typeof(TimeSpan))
            {
                return XmlConvert.ToTimeSpan(value);
            }
            else if (this.type == typeof(ushort))
            {
                return XmlConvert.ToUInt16(value);
            }
            else if (this.type == typeof(uint))
            {
                return XmlConvert.ToUInt32(value);
            }
            else if (this.type == typeof(ulong))
            {
                return XmlConvert.ToUInt64(value);
            }
            else
            {
                if (typeof(IConvertible).IsAssignableFrom(this.type))
                {
                    return ((IConvertible)value).ToType(this.type, null);
                }
                else
                {
                    return null;
                }
            }
        }

        private void OnValidateChild(object sender, ValidationEventArgs e)
        {
            throw e.Exception;
        }

        /// <summary>
        /// When overridden in a derived class, resets the value for this property of the component to the default value.
        /// </summary>
        /// <param name="component">The component with the property value that is to be reset to the default value.</param>
        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// When overridden in a derived class, sets the value of the component to a different value.
        /// </summary>
        /// <param name="component">The component with the property value that is to be set.</param>
        /// <param name="value">The new value.</param>
        /// <exception cref="ArgumentException">Thrown if the <c>component</c> specified is not an <see cref="XmlNode"/>.</exception>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void SetValue(object component, object value)
        {
            XmlNode node = component as XmlNode;
            if (node == null)
            {
                throw new ArgumentException("component must be an XMLNode");
            }

            string stringValue = value as string;
            if (value != null && stringValue == null)
            {
                stringValue = GetValueAsString(value);
            }

            XmlNode child = null;
            string oldValue = null;

            if (this.isAttribute)
            {
                child = node.Attributes.GetNamedItem(this.Name);
            }
            else
            {
                for (XmlNode tempChild = node.FirstChild; tempChild != null; tempChild = tempChild.NextSibling)
                {
                    if (tempChild.Name == this.Name)
                    {
                        child = tempChild;
                        break;
                    }
                }
            }

            if (child != null)
            {
                try
                {
                    oldValue = child.InnerText;
                    child.InnerText = stringValue;

                    if (child.OwnerDocument != null && child.OwnerDocument.Schemas.Count > 0)
                    {
                        child.OwnerDocument.Validate(this.OnValidateChild, child);
                    }
                }
                catch
                {
                    child.InnerText = oldValue;
                    throw;
                }
            }
        }

        private static string GetValueAsString(object value)
        {
            if (value is bool)
            {
                return XmlConvert.ToString((bool)value);
            }
            else if (value is byte)
            {
                return XmlConvert.ToString((byte)value);
            }
            else if (value is char)
            {
                return XmlConvert.ToString((char)value);
            }
            else if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }
            else if (value is decimal)
            {
                return XmlConvert.ToString((decimal)value);
            }
            else if (value is double)
            {
                return XmlConvert.ToString((double)value);
            }
            else if (value is Guid)
            {
                return XmlConvert.ToString((Guid)value);
            }
            else if (value is short)
            {
                return XmlConvert.ToString((short)value);
            }
            else if (value is int)
            {
                return XmlConvert.ToString((int)value);
            }
            else if (value is long)
            {
                return XmlConvert.ToString((long)value);
            }
            else if (value is sbyte)
            {
                return XmlConvert.ToString((sbyte)value);
            }
            else if (value is float)
            {
                return XmlConvert.ToString((float)value);
            }
            else if (value is TimeSpan)
            {
                return XmlConvert.ToString((TimeSpan)value);
            }
            else if (value is ushort)
            {
                return XmlConvert.ToString((ushort)value);
            }
            else if (value is uint)
            {
                return XmlConvert.ToString((uint)value);
            }
            else if (value is ulong)
            {
                return XmlConvert.ToString((ulong)value);
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.
        /// </summary>
        /// <param name="component">The component with the property to be examined for persistence.</param>
        /// <returns>true if the property should be persisted; otherwise, false.</returns>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
