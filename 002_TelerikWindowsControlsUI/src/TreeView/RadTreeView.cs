/*
 * Declares an empty internal RadTreeView class with no members or behavior.
 */
namespace Telerik.Windows.Controls.UI.TreeView
{
	internal class RadTreeView
	{
	}
}
