/*
 * Supplies sample data for the designer and a bare RecordManager. DesignData reads an embedded
 * Customers XML into a DataTable, and CreateRecordManager wraps an empty DataView in a new table
 * definition with no parent manager.
 */
using System.Data;
using System.Xml.Serialization;
using System.Globalization;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    namespace GridView
    {
        /// <summary>
        /// Simple DB for particular design-time purposes.
        /// </summary>
        public static class DesignTimeDB
        {
            /// <summary>
            /// Creates and returns a data view containing design-time data.
            /// </summary>
            public static System.Data.DataView DesignData()
            {
                var stream = System.Reflection.Assembly.GetAssembly(typeof(RadGridView)).GetManifestResourceStream("Telerik.Windows.Controls.UI.SampleData.Customers.xml");
                var dt = new DataTable("Customers");
                // The current culture governs how the table sorts and compares the values read
                // from the XML.
                dt.Locale = CultureInfo.CurrentCulture;
                dt.ReadXml(stream);

                // Closed once ReadXml has consumed it; the returned view does not use the stream.
                stream.Close();

                return dt.DefaultView;
            }

            /// <summary>
            /// Creates and returns a RecordManager without parent manager.
            /// </summary>
            public static RecordManager CreateRecordManager()
            {
                return new RecordManager(new GridViewTableDefinition() { DataSource = new DataView() }, null);
            }
        }
    }
}
