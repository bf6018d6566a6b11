using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a <see cref="P:GridViewCellEditor.EditorElement"/> for editing string values.
    /// </summary>
    [TemplatePart(Name = "PART_EditorControl", Type = typeof(TextBox))]
    public class GridViewTextBoxEditor : GridViewCellEditor
    {
        static GridViewTextBoxEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewTextBoxEditor), new FrameworkPropertyMetadata(typeof(GridViewTextBoxEditor)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        /// <remarks>
        /// Overrides to this method typically contain some activities like:
        /// -Obtaining instances of named elements in a template
        /// -Logic that relies on the existence of template parts.
        /// </remarks>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TextBox textBox = (TextBox)this.EditorElement;

            Binding bindingTextValue = new Binding("Value");
            bindingTextValue.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(textBox, TextBox.TextProperty, bindingTextValue);

            this.InitializeEditorValue();
        }

        internal void InitializeEditorValue()
        {
            if (this.EditorSettings != null)
            {
                Binding bindingEditorValue = new Binding("Text");
                bindingEditorValue.Mode = BindingMode.TwoWay;
                bindingEditorValue.Source = (TextBox)this.EditorElement;
                bindingEditorValue.Converter = new StringToObjectConverter();
                bindingEditorValue.ConverterParameter = this.EditorSettings.DataType;
                this.SetBinding(GridViewCellEditor.ValueProperty, bindingEditorValue);
            }
        }
    }

    internal class StringToObjectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(parameter as Type);
            try
            {
                if (converter != null && converter.CanConvertFrom(value.GetType()))
                {
                    return converter.ConvertFrom(value);
                }
                return System.Convert.ChangeType(value, (Type)parameter);
            }
            catch (FormatException)
            {
                return GetDefaultValueOrNull(parameter);
            }
            catch (InvalidCastException)
            {
                return GetDefaultValueOrNull(parameter);
            }
            catch (ArgumentNullException)
            {
                return GetDefaultValueOrNull(parameter);
            }
            catch (Exception)
            {
                return GetDefaultValueOrNull(parameter);
            }
        }

        private static object GetDefaultValueOrNull(object parameter)
        {
            if ((parameter as Type).IsValueType) return Activator.CreateInstance(parameter as Type);
            else return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
