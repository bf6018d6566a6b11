/*
 * Turns each bound item into a record for the grid. It creates an expandable record when full
 * hierarchy is on, lets a preview event decide per item when custom hierarchy is on, and creates a
 * plain record otherwise. Every record is then given the shared RecordManager.
 */
namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Provides methods for creating record of concrete <see cref="System.Type"/> from concrete <see cref="System.Type"/> object
    /// </summary>
    public class RadGridViewRecordFactory<TElement> : IRecordFactory
    {
        /// <summary>
        /// This flag is checked before createCustomHierarchy, so when both are true every record is
        /// expandable and the custom path is never taken.
        /// </summary>
        private bool createHierarchy;
        private bool createCustomHierarchy;
        private RecordManager recordManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadGridViewRecordFactory&lt;TElement&gt;"/> class.
        /// </summary>
        public RadGridViewRecordFactory(RecordManager recordManager, bool createHierarchy, bool createCustomHierarchy)
        {
            this.recordManager = recordManager;
            this.createHierarchy = createHierarchy;
            this.createCustomHierarchy = createCustomHierarchy;
        }

        /// <summary>
        /// Creates new Record of specified data
        /// </summary>
        public Record CreateRecord(object data)
        {
            // The direct cast throws InvalidCastException when data is not a TElement.
            TElement recordObject = (TElement)data;
            Record record = null;

            if (createHierarchy)
            {
                record = Record.CreateExpanderRecord(recordObject);
            }
            else if (createCustomHierarchy)
            {
                record = CreateCustomHierarchyRecord(recordObject);
            }
            else
            {
                record = Record.CreateRecord(recordObject);
            }

            record.RecordManager = recordManager;

            return record;
        }


        /// <summary>
        /// Raises the table definition's preview event before the record exists. Handlers can mark
        /// the item as expandable and supply its child table definitions, which are then assigned
        /// to the new expandable record; otherwise a plain record is returned.
        /// </summary>
        private DataRecord CreateCustomHierarchyRecord(TElement recordObject)
        {
            DataRecordCreateEventArgs args = new DataRecordCreateEventArgs(recordObject, recordManager.TableDefinition);
            recordManager.TableDefinition.OnPreviewDataRecordCreate(args);

            if (args.IsExpandableRecord)
            {
                ExpandableDataRecord record = Record.CreateExpanderRecord(recordObject);
                record.ChildTableDefinitions = args.ChildTableDefinitions;

                return record;
            }
            else
                return Record.CreateRecord(recordObject);
        }
    }
}
