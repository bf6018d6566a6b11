using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace Telerik.Windows.Controls.Core.Data
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// Creates PropertyDescriptorCollection from DataTable
        /// </summary>
        /// <param name="table">DataTable</param>
        /// <returns>PropertyDescriptorCollection instance</returns>
        public static PropertyDescriptorCollection GetPropertyDescriptorCollection(this DataTable table)
        {
            int columnsCount = table.Columns.Count;
            int relationsCount = table.ChildRelations.Count;
            PropertyDescriptor[] array = new PropertyDescriptor[columnsCount + relationsCount];
            for (int i = 0; i < columnsCount; i++)
            {
                array[i] = new DataFieldPropertyDescriptor(table.Columns[i]);
            }
            for (int i = 0; i < relationsCount; i++)
            {
                array[columnsCount + i] = new DataRelationPropertyDescriptor(table.ChildRelations[i]);
            }

            return new PropertyDescriptorCollection(array);
        }
        /// <summary>
        /// Gets DataRowView column value
        /// </summary>
        /// <param name="rowView">DataRowView instance</param>
        /// <param name="column">DataColumn instance</param>
        /// <returns>Column value</returns>
        public static object GetColumnValue(this DataRowView rowView, DataColumn column)
        {
            return rowView.Row[column, DataRowVersion.Default];
        }
        /// <summary>
        /// Sets DataRowView column value
        /// </summary>
        /// <param name="rowView">DataRowView instance</param>
        /// <param name="column">DataColumn instance</param>
        /// <param name="value">object value</param>
        public static void SetColumnValue(this DataRowView rowView, DataColumn column, object value)
        {
            rowView.Row[column] = value;
        }
        /// <summary>
        /// IsSqlType extension method.
        /// </summary>
        /// <param name="column">DataColumn instance</param>
        /// <returns>true if column is sqltype</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "column")]
        public static bool IsSqlType(this DataColumn column)
        {
            return false;
        }
    }
}
