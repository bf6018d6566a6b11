/*
 * A grid cell editor whose template part is a ComboBox that lets the user pick only from a bound
 * list. After the template is applied, the list source, display path and value path are bound one
 * way from EditorSettings. The combo box text shows the bound Value without accepting typing. The
 * editor's own Value is then bound two way to the combo box's SelectedValue, so picking an item
 * writes the new value back.
 */
namespace Telerik.Windows.Controls.UI
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using Telerik.Windows.Controls.Core;

    /// <summary>
    /// Represents an editor that allows the selection of only predefined values.
    /// </summary>
    [TemplatePart(Name = "PART_EditorControl", Type = typeof(System.Windows.Controls.ComboBox))]
    public class GridViewComboBoxEditor : GridViewCellEditor
    {
        static GridViewComboBoxEditor()
        {
            // Points the default style key at this type so the theme style for this editor
            // supplies the template that contains PART_EditorControl.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewComboBoxEditor), new FrameworkPropertyMetadata(typeof(GridViewComboBoxEditor)));
        }

        public GridViewComboBoxEditor()
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cast throws InvalidCastException if the template's editor element is not a
            // ComboBox.
            ComboBox comboBoxEditor = (ComboBox)this.EditorElement;

            this.BindLookupDataProperties(comboBoxEditor);
            // Setting IsEditable together with IsReadOnly shows the text box portion, so a Value
            // with no matching item is still displayed, while typing stays blocked.
            comboBoxEditor.IsEditable = true;
            comboBoxEditor.IsReadOnly = true;

            // With no Source set, the path resolves against the combo box's DataContext.
            Binding textBinding = new Binding("Value");
            textBinding.Mode = BindingMode.OneWay;
            comboBoxEditor.SetBinding(ComboBox.TextProperty, textBinding);

            this.InitializeEditorValue();
        }

        private void InitializeEditorValue()
        {
            // The combo box itself is the source, so the Value property follows SelectedValue in
            // both directions.
            Binding valueBinding = new Binding("SelectedValue");
            valueBinding.Mode = BindingMode.TwoWay;
            valueBinding.Source = (ComboBox)this.EditorElement;
            this.SetBinding(ValueProperty, valueBinding);
        }

        private void BindLookupDataProperties(ComboBox comboBoxEditor)
        {
            comboBoxEditor.SetBinding(Selector.SelectedValuePathProperty, ComboBoxEditorSettings.SelectedValuePathProperty.CreateBindingObject(BindingMode.OneWay, this.EditorSettings));
            comboBoxEditor.SetBinding(ItemsControl.DisplayMemberPathProperty, ComboBoxEditorSettings.DisplayMemberPathProperty.CreateBindingObject(BindingMode.OneWay, this.EditorSettings));
            comboBoxEditor.SetBinding(ItemsControl.ItemsSourceProperty, ComboBoxEditorSettings.ItemsSourceProperty.CreateBindingObject(BindingMode.OneWay, this.EditorSettings));
        }
    }
}
