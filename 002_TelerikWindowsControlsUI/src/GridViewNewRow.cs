using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls.UI.GridView.Rows;
using Telerik.Windows.Controls.UI.Rows;
using Telerik.Windows.Controls.UI.GridView;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    public class GridViewNewRow : GridViewRow, IHorizontallyScrollable
    {
        /// <summary>
        /// Gets the ValidationMode used for the Grid.
        /// </summary>
        public override ValidationMode ValidationMode
        {
            get { return ValidationMode.Row; }
        }

        /// <summary>
        /// Gets the strategy to use when losing focus on Cell/Row.
        /// </summary>
        public override ActionOnLostFocus ActionOnLostFocus
        {
            get { return ActionOnLostFocus.CommitEdit; }
        }

        static GridViewNewRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewNewRow), new FrameworkPropertyMetadata(typeof(GridViewNewRow)));
        }

        private HorizontalScroller horizontalScroller;

        /// <summary>
        /// Initializes a new instance of the GridViewNewRow class.
        /// </summary>
        public GridViewNewRow()
            : base()
        {
            this.horizontalScroller = new HorizontalScroller(this);
        }

        /// <summary>
        /// Raises the Initialized event.
        /// By overriding this method you prevent the default behavior from subscribing
        /// to data changed events. Make sure you call the base method or unsubscribe from the row events
        /// when you override it.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        internal override void RowItemsCreated()
        {
            base.RowItemsCreated();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"></see>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        
        #region IHorizontallyScrollable Members
        void IHorizontallyScrollable.SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            this.horizontalScroller.SetHorizontalScrollOffset(newHorizontalOffset);
        }

        #endregion
    }
}
