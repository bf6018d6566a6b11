/*
 * Generates and prepares row containers for record items. WPF calls IsItemItsOwnContainerOverride
 * before GetContainerForItemOverride, and the first remembers the item so the second can ask
 * CreateContainer for a container-record container, falling back to CreateItem.
 * PrepareContainerForItemOverride then gives the record to the container, binds a group's child
 * records as the container's ItemsSource, and on grid controls picks a template by record type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Automation.Peers;

using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    public class BaseItemsControl : ItemsControl
    {
        /// <summary>
        /// The last item that needs a generated container. It is cleared after every container
        /// request, so it only carries state between the two overrides.
        /// </summary>
        private object lastItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            IRowItem rowItem = element as IRowItem;
            Core.Data.Record record = item as Core.Data.Record;

            // Containers made here are expected to implement IRowItem; the Record is null when the
            // item is not a Record.
            rowItem.Record = record;

            // Row appearance styles go on first, so the template step below leaves a styled row
            // to its style.
            if (element is RadRowItem)
                ((RadRowItem)element).ApplyRowAppearance();

            Core.Data.IGroupRecord groupRecord = record as Core.Data.IGroupRecord;
            // Group containers take their ItemsSource from their own Records property, so nested
            // records render inside the group row.
            if (groupRecord != null)
            {
                ((FrameworkElement)element).SetBinding(ItemsControl.ItemsSourceProperty, RadRowContainerItem.RecordsProperty.CreateBindingObject(BindingMode.OneWay, element));
            }

            Control control = element as Control;

            GridViewItemsControl gridViewItemsControl = this as GridViewItemsControl;
            // Templates are assigned only when the container has no Style. Each later check
            // overwrites an earlier one, so a record matching several types ends up with the last
            // matching template.
            if (gridViewItemsControl != null && control.Style == null)
            {
                if (item is Core.Data.DataRecord)
                    control.Template = gridViewItemsControl.RowTemplate;

                if (item is GroupRecord)
                    control.Template = gridViewItemsControl.GroupRowTemplate;

                if (item is Core.Data.IMasterRecord)
                    control.Template = gridViewItemsControl.ExpanderRowTemplate;
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            bool isOwnContainer = item is RadRowItem;
            if (!isOwnContainer)
                lastItem = item;

            return isOwnContainer;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            IList list = this.ItemsSource as IList;
            DependencyObject item = null;

            // A source that is empty or not an IList skips CreateContainer and always gets a plain
            // item from CreateItem.
            if (list != null && list.Count > 0)
            {
                Record record = lastItem as Record;
                if (record is IContainerRecord)
                    item = this.CreateContainer(record as IContainerRecord);
            }

            if (item == null)
                item = this.CreateItem();

            // Clearing the field stops a stale item from shaping the next container request.
            lastItem = null;

            return item;
        }

        /// <summary>
        /// Derived controls return a container for group or master records; this base returns none,
        /// which sends GetContainerForItemOverride to CreateItem.
        /// </summary>
        protected virtual DependencyObject CreateContainer(Core.Data.IContainerRecord containerRecord)
        {
            return null;
        }

        protected virtual DependencyObject CreateItem()
        {
            return null;
        }
    }
}
