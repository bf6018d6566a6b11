/*
 * Shows the aggregate results of the group row that hosts it. Once loaded, it walks up the visual
 * tree to the enclosing GridViewGroupRow, treats that row's record as a group record, and binds
 * its items to one aggregate result for each aggregate function the group description inherits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Core;


namespace Telerik.Windows.Controls.UI
{
    public class AggregateResultsList : ItemsControl
    {
        static AggregateResultsList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AggregateResultsList), new FrameworkPropertyMetadata(typeof(AggregateResultsList)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The lookup waits for Loaded because it needs the control placed in a visual tree.
            this.Loaded += new RoutedEventHandler(AggregateResultsList_Loaded);
        }

        private void AggregateResultsList_Loaded(object sender, RoutedEventArgs e)
        {
            GridViewGroupRow groupRow = this.GetVisualParent<GridViewGroupRow>();
            if (groupRow == null)
                return;

            if (groupRow.Record == null)
                return;

            Core.Data.GroupRecord groupRecord = (Core.Data.GroupRecord)groupRow.Record;

            this.ItemsSource = from aggregateFunction in groupRecord.GroupDescription.InheritedAggregateFunctions
                               select groupRecord.GetAggregateResult(aggregateFunction);
        }
    }
}
