/*
 * Pairs a UI element with a non-negative integer. The constructor rejects a null element and a
 * negative index, but the property setters skip these checks later.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.UI.Carousel
{
    internal class ChildIndexPair
    {
        private UIElement child;
        private int index;

        public UIElement Child
        {
            get { return child; }
            set { child = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public ChildIndexPair(UIElement child, int index)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }

            // Zero is accepted here; only values below zero throw. For example, index 0 passes and
            // -1 raises ArgumentException.
            if (index < 0)
            {
                throw new ArgumentException("Index must be greater than zero.", "index");
            }

            this.Child = child;
            this.Index = index;
        }
    }
}
