using System.Windows;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Selecting the GroupRow style.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class GroupRowAppearanceSettings : DependencyObject
    {
        /// <summary>
        /// Identifies the GroupRowStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupRowStyleProperty =
            DependencyProperty.Register("GroupRowStyle", typeof(Style), typeof(GroupRowAppearanceSettings), new UIPropertyMetadata(null));


        /// <summary>
        /// Gets or sets style for the group row.
        /// </summary>
        public Style GroupRowStyle
        {
            get { return (Style)GetValue(GroupRowStyleProperty); }
            set { SetValue(GroupRowStyleProperty, value); }
        }
    }
}
