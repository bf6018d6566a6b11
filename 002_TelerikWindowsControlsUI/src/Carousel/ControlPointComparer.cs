/*
 * Orders ControlPoint objects by ascending PathFraction, for use in sorting. A null argument on
 * either side throws ArgumentNullException instead of being treated as the smallest value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Telerik.Windows.Controls.Core;
namespace Telerik.Windows.Controls.UI.Carousel
{
    public class ControlPointComparer : IComparer<ControlPoint>
    {

        public int Compare(ControlPoint x, ControlPoint y)
        {
            if (x == null)
                throw new ArgumentNullException("x");

            if (y == null)
                throw new ArgumentNullException("y");

            return x.PathFraction.CompareTo(y.PathFraction);
        }
    }
}
