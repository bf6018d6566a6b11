using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Core;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Group row header for a RadGridView, built on an Expander. When its template is applied, it
    /// takes the group row style from the enclosing grid. It also supplies the grid that group
    /// indentation is drawn into, through the GroupHelper call.
    /// </summary>
    public class GridViewExpander : Expander, IIndentItem
    {
        private RadGridView parentGrid;
        private int indentColumns;
        static GridViewExpander()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewExpander), new FrameworkPropertyMetadata(typeof(GridViewExpander)));
        }

        public int IndentColumns
        {
            get { return this.indentColumns; }
            set { this.indentColumns = value; }
        }


        /// <summary>
        /// Always false; CreateIndentItem still returns a new GridViewIndentCell on request.
        /// </summary>
        public bool ShouldCreateIndentItem
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the Header row Grid part.
        /// </summary>
        public Grid IndentGrid
        {
            get
            {
                // Applying the template first makes sure the named part exists before it is looked
                // up. The result is null if the part is missing or not a Grid.
                this.ApplyTemplate();
                return this.GetChildByName("PART_HeaderGrid") as Grid;
            }
        }

        public override void OnApplyTemplate()
        {
            // The enclosing grid is searched for once, then cached.
            if (this.parentGrid == null)
            {
                this.parentGrid = this.GetVisualParent<RadGridView>();
            }

            if (this.parentGrid != null && this.parentGrid.GroupRowAppearance != null)
            {
                if (this.parentGrid.GroupRowAppearance.GroupRowStyle != null)
                {
                    // The style is set before the base template logic runs, and only when the grid
                    // defines a group row style.
                    this.Style = this.parentGrid.GroupRowAppearance.GroupRowStyle;
                }
            }

            base.OnApplyTemplate();
        }

        public ContentControl CreateIndentItem()
        {
            return new GridViewIndentCell();
        }

        public void PerformGroupIndentation(int indentColumns)
        {
            // Uses the indentColumns argument, not the stored IndentColumns value.
            GroupHelper.PerformGroupIndentation(this, indentColumns, this.IndentGrid);
        }
    }
}
