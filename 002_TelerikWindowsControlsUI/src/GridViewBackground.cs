/*
 * Generates one background presenter per field descriptor of the enclosing grid data control, and
 * binds each presenter's width one way to its column's Width through the owning items control's
 * converter. The presenters are rebuilt when the control loads and whenever the group descriptions
 * or the field descriptors change. On each rebuild the frozen-column holder is sized to the
 * navigator column, and the indent grid in the template is refilled with one indent cell per group
 * description. The resulting indent width is then reported to the owning items control. During
 * arrange, the scroller content is shifted left by the stored horizontal offset, so the
 * backgrounds follow the horizontal scroll.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents the background part that the <see cref="GridViewColumn"/> objects are rendered over.
    /// </summary>
    public class GridViewBackground : ItemsControl, IHorizontallyScrollable
    {
        /// <summary>
        /// This field is used by the Expanders to align their headers with the GridView.
        /// </summary>
        private double expanderIndent;

        /// <summary>
        /// Identifies the <see cref="FitToVisibleRowsHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FitToVisibleRowsHeightProperty = DependencyProperty.Register(
            "FitToVisibleRowsHeight", typeof(bool), typeof(GridViewBackground),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Uses the items control of the parent data control when there is one. Otherwise it
        /// searches the visual tree directly, and the result can be null before the control is in
        /// the tree.
        /// </summary>
        private GridViewItemsControl ParentItemsControl
        {
            get
            {
                if (this.ParentDataControl == null)
                    return this.GetVisualParent<GridViewItemsControl>();
                else
                    return this.ParentDataControl.ItemsControl;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the visible <see cref="GridViewRow"/> object will fit its height to the assigned <see cref="Telerik.Windows.Controls.PaginationState.VisibleItemsCount"/>.
        /// </summary>
        /// <value>Default value is "true".</value>
        public bool FitToVisibleRowsHeight
        {
            get { return (bool)this.GetValue(FitToVisibleRowsHeightProperty); }
            set { this.SetValue(FitToVisibleRowsHeightProperty, value); }
        }

        /// <summary>
        /// Cached ancestor, looked up lazily on first access and reset to null on Unloaded, so that
        /// reattaching under another grid finds the new parent.
        /// </summary>
        private GridViewDataControl parentDataControl;
        private GridViewDataControl ParentDataControl
        {
            get
            {
                // A failed search leaves the field null, so every later access searches the visual
                // tree again until a parent is found.
                if (this.parentDataControl == null)
                    this.parentDataControl = this.GetVisualParent<GridViewDataControl>();
                return this.parentDataControl;
            }
        }

        /// <summary>
        /// Holds the current horizontal offset, which ArrangeOverride applies as a render transform
        /// to the scroller content.
        /// </summary>
        private HorizontalScroller horizontalScroller;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewBackground"/> class.
        /// </summary>
        public GridViewBackground()
        {
            this.horizontalScroller = new HorizontalScroller(this);
        }

        static GridViewBackground()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewBackground), new FrameworkPropertyMetadata(typeof(GridViewBackground)));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            this.Loaded += new RoutedEventHandler(GridViewBackground_Loaded);
            this.Unloaded += new RoutedEventHandler(GridViewBackground_Unloaded);

            base.OnInitialized(e);
        }

        /// <summary>
        /// Any add, remove, move or reset of the columns rebuilds the presenters and the
        /// indentation.
        /// </summary>
        void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.BindBackgroundsToColumns();
        }

        /// <summary>
        /// The number of group descriptions sets the number of indent cells, so every grouping
        /// change runs the full rebind.
        /// </summary>
        void GroupDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.BindBackgroundsToColumns();
        }

        private void GridViewBackground_Unloaded(object sender, RoutedEventArgs e)
        {
            // New delegates are built for removal, which works because delegate equality compares
            // target and method, so the handlers added in Loaded are detached.
            if (this.ParentDataControl != null)
            {
                this.ParentDataControl.GroupDescriptions.CollectionChanged -=
                   new NotifyCollectionChangedEventHandler(GroupDescriptions_CollectionChanged);
                INotifyCollectionChanged collection = (INotifyCollectionChanged)this.ParentDataControl.FieldDescriptors; // we could be given a "SynchronizedObservableCollection"
                collection.CollectionChanged -=
                    new NotifyCollectionChangedEventHandler(Columns_CollectionChanged);
            }

            // Clearing the cache makes the next access search the visual tree again.
            this.parentDataControl = null;
        }

        private void GridViewBackground_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer there is no parent grid to listen to, so the collection
            // subscriptions are skipped there. Unloaded detaches them, so each load attaches them
            // again, to the grid the control is in now, if it is in one.
            if (!DesignerProperties.GetIsInDesignMode(this) && this.ParentDataControl != null)
            {
                this.ParentDataControl.GroupDescriptions.CollectionChanged +=
                    new NotifyCollectionChangedEventHandler(GroupDescriptions_CollectionChanged);
                // Subscribing through the interface works for any collection type that raises
                // change notifications, whatever its concrete class.
                INotifyCollectionChanged collection = (INotifyCollectionChanged)this.ParentDataControl.FieldDescriptors; // we could be given a "SynchronizedObservableCollection"
                collection.CollectionChanged +=
                    new NotifyCollectionChangedEventHandler(Columns_CollectionChanged);
            }

            // Without an owning items control there is no converter or record manager yet, so
            // binding waits for a later call.
            if (this.ParentItemsControl == null)
                return;

            this.BindBackgroundsToColumns();
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The navigator column gets no presenter setup at all, not even the base preparation;
            // ConfigureNavigationColumn sizes the frozen holder from its width instead.
            if (item is GridViewNavigatorColumn)
                return;

            // Hidden data columns also return early, so their presenters keep no width binding.
            if (item is GridViewDataColumn && !((GridViewDataColumn)item).IsVisible)
                return;

            ContentPresenter contentPresenter = element as ContentPresenter;
            if (contentPresenter != null)
            {
                contentPresenter.ClearValue(FrameworkElement.WidthProperty);
                // A one-way binding makes the background width follow later changes to the
                // column's Width without writing anything back to the column.
                Binding binding = new Binding
                {
                    Path = new PropertyPath(GridViewColumn.WidthProperty),
                    Mode = BindingMode.OneWay,
                    Source = item as GridViewColumn
                };

                // The designer has no owning items control to supply a converter, so a converter
                // constructed with null is used.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    binding.Converter = new ColumnWidthConverter(null);
                }
                else
                {
                    binding.Converter = this.ParentItemsControl.ColumnWidthConverter;
                }

                contentPresenter.SetBinding(FrameworkElement.WidthProperty, binding);
            }

            base.PrepareContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Binds the Backgrounds to columns.
        /// </summary>
        public void BindBackgroundsToColumns()
        {
            GridViewItemsControl owner = this.ParentItemsControl;
            if (owner != null)
            {
                // Assigning the field descriptors regenerates the containers, and each new
                // container passes through PrepareContainerForItemOverride.
                this.ItemsSource = owner.RecordManager.TableDefinition.FieldDescriptors; // don't use IList, as the items are generated lazily

                // These run after ItemsSource is set, so the frozen holder and the indent grid are
                // rebuilt on every rebind.
                ConfigureNavigationColumn();
                this.PerformIndentation();
            }
        }

        /// <summary>
        /// For example, with no expander indent and two group descriptions, the grid gets two auto
        /// columns, each holding a 20-wide cell. The grid then measures 40, and that width is
        /// passed to UpdateVisibleColumnWidth.
        /// </summary>
        internal void PerformIndentation()
        {
            Grid indentGrid = (this.Template.FindName("PART_IndentGrid", this) as Grid);

            if (indentGrid == null)
                return;

            // Clearing both collections first means repeated calls replace the indentation instead
            // of adding to it.
            indentGrid.Children.Clear();
            indentGrid.ColumnDefinitions.Clear();

            // adjust indentation
            if (this.expanderIndent != 0)
                indentGrid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(this.expanderIndent)
                });

            if (this.ParentDataControl == null)
                return;

            for (int i = 0; i < this.ParentDataControl.GroupDescriptions.Count(); i++)
            {
                AddIndentItem(indentGrid, indentGrid.ColumnDefinitions.Count);
            }

            // Forcing a layout pass makes indentGrid.ActualWidth reflect the cells just added
            // before it is reported.
            this.UpdateLayout();

            this.ParentItemsControl.UpdateVisibleColumnWidth(indentGrid.ActualWidth, true);
        }

        /// <summary>
        /// Each indent cell goes in its own auto-sized column, with Grid.Column set to the index
        /// of that column, after the expander column if there is one, and a fixed width of 20.
        /// </summary>
        private static void AddIndentItem(Grid indentGrid, int index)
        {
            indentGrid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Auto,
            });

            GridViewIndentCell indent = new GridViewIndentCell();
            indent.SetValue(Grid.ColumnProperty, index);
            indent.Width = 20;
            indentGrid.Children.Add(indent);
        }

        private void ConfigureNavigationColumn()
        {
            Grid frozenColumnsHolder = (Grid)this.Template.FindName("PART_FrozenColumnsHolder", this);
            if (frozenColumnsHolder == null)
                return;

            // The holder always ends up with exactly one column definition, whose width is copied
            // from the navigator column.
            frozenColumnsHolder.ColumnDefinitions.Clear();

            GridViewColumn navigatorColumn = (GridViewColumn)this.ParentItemsControl.RecordManager.TableDefinition.NavigatorFieldDescriptor;
            ColumnDefinition navigatorColumnDefinition = new ColumnDefinition();

            navigatorColumnDefinition.Width = navigatorColumn.Width;
            frozenColumnsHolder.ColumnDefinitions.Add(navigatorColumnDefinition);
        }

        /// <summary>
        /// The base arrangement runs first, and then the full bounds are returned. Scrolling is
        /// done by shifting the scroller content by the negative offset; for example, an offset of
        /// 150 moves the content 150 to the left.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            ScrollViewer scroller = (ScrollViewer)this.Template.FindName("PART_BackGroundScroller", this);

            if (scroller == null)
                return arrangeBounds;

            HorizontalScroller.ConfigureHorizontalOffsetRenderTransform((UIElement)scroller.Content, -this.horizontalScroller.HorizontalScrollOffset);
            return arrangeBounds;
        }

        /// <summary>
        /// Stores the expander indent and rebuilds at once, so that when the indent is nonzero the
        /// indent grid gets a leading column of exactly that width.
        /// </summary>
        internal void AlignToExpanderRows(double indent)
        {
            this.expanderIndent = indent;
            this.PerformIndentation();
        }

        /// <summary>
        /// Called by the <see cref="ScrollViewer"/> to update the HorizontalOffset of the child panel.
        /// </summary>
        /// <param name="newHorizontalOffset">The new horizontal scroll offset.</param>
        public void SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            this.horizontalScroller.SetHorizontalScrollOffset(newHorizontalOffset);
        }
    }
}
