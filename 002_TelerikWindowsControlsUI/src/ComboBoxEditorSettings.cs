using System.Collections;
using System.Windows;
namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Enables Combobox editor to be defined in the PropertyGrid via the EditorsSettingsProvider.
    /// </summary>
    public class ComboBoxEditorSettings : EditorSettings<GridViewComboBoxEditor>
    {
        /// <summary>
        /// Identifies the <see cref="ComboBoxEditorSettings.SelectedValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(ComboBoxEditorSettings), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="ComboBoxEditorSettings.DisplayMemberPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ComboBoxEditorSettings), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="ComboBoxEditorSettings.ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ComboBoxEditorSettings), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets source collection of the associated ItemsControl.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(ComboBoxEditorSettings.ItemsSourceProperty);
            }
            set
            {
                this.SetValue(ComboBoxEditorSettings.ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a string that specifies the display member of the associated ItemsControl.
        /// </summary>
        public string DisplayMemberPath
        {
            get
            {
                return (string)this.GetValue(ComboBoxEditorSettings.DisplayMemberPathProperty);
            }
            set
            {
                this.SetValue(ComboBoxEditorSettings.DisplayMemberPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a string that specifies the selected value member of the associated ItemsControl.
        /// </summary>
        public string SelectedValuePath
        {
            get
            {
                return (string)this.GetValue(ComboBoxEditorSettings.SelectedValuePathProperty);
            }
            set
            {
                this.SetValue(ComboBoxEditorSettings.SelectedValuePathProperty, value);
            }
        }
    }
}
