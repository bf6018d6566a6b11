using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
	/// <summary>
	/// Content control whose only logic makes the default style key its own type, so the style
	/// defined for GridViewNavigatorCell applies.
	/// </summary>
	public class GridViewNavigatorCell : ContentControl
	{
		static GridViewNavigatorCell()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewNavigatorCell), new FrameworkPropertyMetadata(typeof(GridViewNavigatorCell)));
		}
	}
}
