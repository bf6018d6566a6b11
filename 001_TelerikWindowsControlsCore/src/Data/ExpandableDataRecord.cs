using System.ComponentModel;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Represents a <see cref="DataRecord"/> that supports details.
    /// </summary>
    public class ExpandableDataRecord : DataRecord, IMasterRecord, IContainerRecord
    {
        private RadCollection<RecordManager> childRecordManagers;
        private TableDefinitionCollection childTableDefinitions;
        private bool isExpanded;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpandableDataRecord"/> class.
        /// </summary>
        public ExpandableDataRecord()
        {
            this.IsExpanded = false;
        }

        /// <summary>
        /// Gets a collection of child <see cref="RecordManager"/> items.
        /// </summary>
        public RadCollection<RecordManager> ChildRecordManagers
        {
            get
            {
                if (this.childRecordManagers == null)
                    this.CreateChildRecordManagers();

                return this.childRecordManagers;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the record is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    this.NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        void NotifyPropertyChanged(string property)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(property));
        }

        internal TableDefinitionCollection ChildTableDefinitions
        {
            get
            {
                if (this.childTableDefinitions == null)
                    this.childTableDefinitions = this.RecordManager.ChildTableDefinitions;

                return this.childTableDefinitions;
            }
            set
            {
                this.childTableDefinitions = value;
            }
        }

        /// <summary>
        /// Clears the child table definitions on the current and parent record managers.
        /// </summary>
        public void ClearChildTableDefinitions()
        {
            this.ChildTableDefinitions.Clear();
            this.RecordManager.ChildTableDefinitions.Reset();
        }

        private void CreateChildRecordManagers()
        {
            this.childRecordManagers = new RadCollection<RecordManager>();
            RecordManager childRecordManager;

            foreach (TableDefinition tableDefinition in this.ChildTableDefinitions)
            {
                childRecordManager = new RecordManager(tableDefinition, this);
                this.childRecordManagers.Add(childRecordManager);
            }
        }
    }
}
