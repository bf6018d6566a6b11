/*
 * A narrow column, 20 pixels wide by default, whose field is a GridViewNavigatorCell.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    public class GridViewNavigatorColumn : GridViewColumn
    {
        private const double defaultWidth = 20;

        public GridViewNavigatorColumn()
            : base()
        {            
            Width = new GridLength(defaultWidth);
        }
        
        public override ContentControl CreateField()
        {
            return new GridViewNavigatorCell
                {
                    Width = this.Width.Value,
                };
        }

        public override object Clone()
        {
            return this.Clone(new GridViewNavigatorColumn());
        }
    }
}
