/*
 * Holds the row styles for a RadGridView as dependency properties, so they can be set from markup
 * or bindings. The only logic is the UseAlternateRowStyle callback. When that flag changes and a
 * grid has been attached, either through the constructor or through SetRadGridView, the callback
 * finds the virtualizing panel of the grid's master view and makes it reset its visible items.
 */
using System.Windows;
using System.Windows.Controls;
namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a set of appearance settings for a row in RadGridView.
    /// </summary>
    public class RowAppearanceSettings : DependencyObject
    {
        /// <summary>
        /// Grid whose rows these settings affect; without it, a change of UseAlternateRowStyle
        /// refreshes nothing.
        /// </summary>
        private RadGridView radGridView;
        public RowAppearanceSettings()
        {
        }
        public RowAppearanceSettings(RadGridView gridView)
        {
            this.radGridView = gridView;
        }
        /// <summary>
        /// Gets or sets the Style for all expandable rows.
        /// </summary>
        public Style AlternateExpanderRowStyle
        {
            get { return (Style)this.GetValue(AlternateExpanderRowStyleProperty); }
            set { this.SetValue(AlternateExpanderRowStyleProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Style for even rows.
        /// </summary>
        public Style ExpanderRowStyle
        {
            get { return (Style)this.GetValue(ExpanderRowStyleProperty); }
            set { this.SetValue(ExpanderRowStyleProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Style for rows.
        /// </summary>
        public Style RowStyle
        {
            get { return (Style)GetValue(RowStyleProperty); }
            set { this.SetValue(RowStyleProperty, value); }
        }
        /// <summary>
        /// Gets or sets the Style for alternative rows.
        /// </summary>
        public Style AlternateRowStyle
        {
            get { return (Style)this.GetValue(AlternateRowStyleProperty); }
            set { this.SetValue(AlternateRowStyleProperty, value); }
        }
        /// <summary>
        /// The dependency property backing the AlternateExpanderRowStyle property
        /// </summary>
        public static readonly DependencyProperty AlternateExpanderRowStyleProperty = DependencyProperty.Register("AlternateExpanderRowStyle", typeof(Style), typeof(RowAppearanceSettings));
        public static readonly DependencyProperty ExpanderRowStyleProperty = DependencyProperty.Register("ExpanderRowStyle", typeof(Style), typeof(RowAppearanceSettings));
        public static readonly DependencyProperty RowStyleProperty = DependencyProperty.Register("RowStyle", typeof(Style), typeof(RowAppearanceSettings));
        public static readonly DependencyProperty AlternateRowStyleProperty = DependencyProperty.Register("AlternateRowStyle", typeof(Style), typeof(RowAppearanceSettings));
        /// <summary>
        /// Defaults to true, so alternate styling is on until it is turned off; every change runs
        /// UseAlternateRowStyleChanged.
        /// </summary>
        public static readonly DependencyProperty UseAlternateRowStyleProperty = DependencyProperty.Register("UseAlternateRowStyle", typeof(bool), typeof(RowAppearanceSettings),
                                                                                                             new PropertyMetadata(true, UseAlternateRowStyleChanged));
        /// <summary>
        /// Gets or sets a value indicating whether alternate row style should be used.
        /// </summary>
        public bool UseAlternateRowStyle
        {
            get { return (bool)this.GetValue(RowAppearanceSettings.UseAlternateRowStyleProperty); }
            set { this.SetValue(RowAppearanceSettings.UseAlternateRowStyleProperty, value); }
        }
        /// <summary>
        /// The property system calls this only when the effective value changes, and d is the
        /// RowAppearanceSettings that owns the value.
        /// </summary>
        private static void UseAlternateRowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RowAppearanceSettings rowAppearance = d as RowAppearanceSettings;
            // Settings not yet tied to a grid only store the new value.
            if (rowAppearance.radGridView != null)
            {
                // The panel lookup may yield something other than a VirtualizingPanelBase; the
                // as-cast then gives null and nothing is reset.
                VirtualizingPanelBase panel = GridViewItemsControl.GetVirtualizingPanel(rowAppearance.radGridView.MasterGridView) as VirtualizingPanelBase;
                if (panel != null)
                {
                    panel.ResetVisibleItems();
                }
            }
        }
        /// <summary>
        /// Lets the owning code attach or replace the grid after construction, for instance when
        /// the settings object was built with the parameterless constructor.
        /// </summary>
        internal void SetRadGridView(RadGridView gridView)
        {
            this.radGridView = gridView;
        }
    }
}
