/*
 * A row that holds child rows. Setting Record to a group record publishes that group's Records
 * through a read-only Records dependency property, which BaseItemsControl binds as the row's
 * ItemsSource.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Core.Data;
using System.Collections;

namespace Telerik.Windows.Controls.UI
{
    public class RadRowContainerItem : BaseItemsControl, IRowItem
    {
        private Record record;

        /// <summary>
        /// Registered read-only, so only code holding the private key, meaning this class, can set
        /// Records.
        /// </summary>
        private static readonly DependencyPropertyKey RecordsPropertyKey = DependencyProperty
            .RegisterReadOnly(
            "Records",
            typeof(IList<Record>),
            typeof(RadRowContainerItem),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty RecordsProperty = RecordsPropertyKey.DependencyProperty;

        public Record Record
        {
            get
            {
                return this.record;
            }
            set
            {
                this.record = value;
                IContainerRecord containerRecord = this.record as IContainerRecord;
                // A non-group record, or null, leaves Records at its previous value instead of
                // clearing it.
                if (containerRecord != null)
                {
                    IGroupRecord groupRecord = this.record as IGroupRecord;
                    if (groupRecord != null)
                        this.SetValue(RecordsPropertyKey, groupRecord.Records);
                }
            }
        }
    }
}
