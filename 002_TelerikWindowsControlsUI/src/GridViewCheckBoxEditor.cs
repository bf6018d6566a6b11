/*
 * Editor for boolean cells whose template element must be a CheckBox. The box's IsChecked is bound
 * one-way from Value, and Value is in turn bound two-way to IsChecked, so clicking the box writes
 * its state into Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// The editor that is used when the cell needs editing and the value of the cell is boolean.
    /// </summary>
    [TemplatePart(Name = "GridViewCheckBoxEditor", Type = typeof(CheckBox))]
    public class GridViewCheckBoxEditor : GridViewCellEditor
    {
        static GridViewCheckBoxEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewCheckBoxEditor), new FrameworkPropertyMetadata(typeof(GridViewCheckBoxEditor)));
        }

        public GridViewCheckBoxEditor()
        {
        }

        public override void OnApplyTemplate()
        {
            // The base call sets EditorElement; the cast below throws if the template's
            // PART_EditorControl is missing or is not a CheckBox.
            base.OnApplyTemplate();

            Binding checkBinding = new Binding("Value");
            checkBinding.Mode = BindingMode.OneWay;
            ((CheckBox)EditorElement).SetBinding(ToggleButton.IsCheckedProperty, checkBinding);

            this.InitializeEditorValue();
        }

        private void InitializeEditorValue()
        {
            Binding valueBinding = new Binding("IsChecked");
            valueBinding.Mode = BindingMode.TwoWay;
            valueBinding.Source = (CheckBox)EditorElement;
            // This binding replaces any earlier local or bound Value, so from here on Value
            // mirrors IsChecked, a nullable bool.
            this.SetBinding(GridViewCellEditor.ValueProperty, valueBinding);
        }
    }
}
