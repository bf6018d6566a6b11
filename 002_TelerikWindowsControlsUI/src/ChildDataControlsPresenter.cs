/*
 * A control that carries two attached properties: the expander row that a set of child data
 * controls belongs to, and their nesting level. Instance wrappers read and write both properties
 * on the control itself. The static constructor registers the two properties and points the
 * default style key at this type, so its own theme style applies.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    public class ChildDataControlsPresenter : Control
    {
        public static readonly DependencyProperty ParentRowProperty;
        public static readonly DependencyProperty HierarchyLevelProperty;

        static ChildDataControlsPresenter()
        {
            ParentRowProperty = DependencyProperty.RegisterAttached(
                "ParentRow", typeof(GridViewExpanderRow), typeof(ChildDataControlsPresenter),
                new FrameworkPropertyMetadata(null));

            // HierarchyLevel defaults to 0 and is inherited, so elements below a presenter read
            // its level unless they set their own.
            HierarchyLevelProperty = DependencyProperty.RegisterAttached("HierarchyLevel", typeof(int), typeof(ChildDataControlsPresenter), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Inherits));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ChildDataControlsPresenter), new FrameworkPropertyMetadata(typeof(ChildDataControlsPresenter)));
        }

        public GridViewExpanderRow ParentRow
        {
            get
            {
                return (GridViewExpanderRow)GetValue(ParentRowProperty);
            }
            set
            {
                SetValue(ParentRowProperty, value);
            }
        }

        public int HierarchyLevel
        {
            get
            {
                return (int)GetValue(HierarchyLevelProperty);
            }
            set
            {
                SetValue(HierarchyLevelProperty, value);
            }
        }
    }
}
