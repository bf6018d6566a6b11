/*
 * Finds a named element by checking the element itself, then its name scope through FindName, then
 * searching each visual child that is a FrameworkElement depth-first, and returns the first match or null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Core
{
    internal static class FrameworkElementExtensions
    {
        public static FrameworkElement GetChildByName(this FrameworkElement parentVisual, string partName)
        {
            FrameworkElement childElement = null;

            if (parentVisual.Name == partName)
            {
                childElement = parentVisual;
            }
            else
            {
                // The direct cast throws if the name resolves to an object that is not a
                // FrameworkElement.
                childElement = (FrameworkElement)parentVisual.FindName(partName);

                if (childElement == null)
                {
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parentVisual); i++)
                    {
                        FrameworkElement child = VisualTreeHelper.GetChild(parentVisual, i) as FrameworkElement;
                        childElement = (child != null) ? GetChildByName(child, partName) : null;
                        if (childElement != null)
                        {
                            break;
                        }
                    }
                }
            }

            return childElement;
        }
    }
}
