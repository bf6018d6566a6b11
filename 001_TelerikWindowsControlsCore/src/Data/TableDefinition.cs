using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Collections;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Represents a table definition of RadGridView for a specific itemssource.
    /// </summary>
    public abstract class TableDefinition : DependencyObject, INotifyPropertyChanged
    {
        internal IList<IFieldDescriptor> fieldDescriptors;

        private bool autoGenerateFieldDescriptors = true;
        private object dataSource;
        private IRelation relation;
        private ListTypeData listTypeData;
        internal TableDefinitionCollection tableDefinitionCollection;

        private Func<DataSourceAdapter> dataManagerLoader;

        private IFieldDescriptor navigatorFieldDescriptor;
        private EventHandler<EventArgs> dataSourceChanged;
        private EventHandler<DataRecordCreateEventArgs> previewDataRecordCreate;
        private EventHandler<TableDefinitionCreatedEventArgs> tableDefinitionCreated;
        private EventHandler<TableDefinitionCreatedEventArgs> childTableDefinitionAddedHandler;

        private DependencyObject owner;

        private bool definitionDataInitialized;
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Occurs when DataSource has been changed.
        /// </summary>
        public event EventHandler<EventArgs> DataSourceChanged
        {
            add
            {
                this.dataSourceChanged += value;
            }
            remove
            {
                this.dataSourceChanged -= value;
            }
        }

        /// <summary>
        /// Occurs before a new DataRecord is created. The event is raised once per created DataRecord. Use it if you have a custom hierarchical structure where DataRecords for the same level are with different properties/types.
        /// </summary>
        public event EventHandler<DataRecordCreateEventArgs> PreviewDataRecordCreate
        {
            add
            {
                this.previewDataRecordCreate += value;
            }
            remove
            {
                this.previewDataRecordCreate -= value;
            }
        }

        internal Delegate[] GetInvocationList()
        {
            if (this.childTableDefinitionAddedHandler != null)
            {
                return this.childTableDefinitionAddedHandler.GetInvocationList();
            }

            return null;
        }

        /// <summary>
        /// Occurs when a TableDefinition instance has been created. When an instance is created, the GridViewDefinition starts to call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/> of its associated RadGridView. Use it to perform a custom initialization before RadGridView starts applying its UI.
        /// </summary>
        public event EventHandler<TableDefinitionCreatedEventArgs> TableDefinitionCreated
        {
            add
            {
                this.tableDefinitionCreated += value;
            }
            remove
            {
                this.tableDefinitionCreated -= value;
            }
        }

        /// <summary>
        /// Occurs when a child TableDefinition instance has been created.
        /// </summary>
        private event EventHandler<TableDefinitionCreatedEventArgs> childTableDefinitionAdded
        {
            add
            {
                this.childTableDefinitionAddedHandler += value;
            }
            remove
            {
                this.childTableDefinitionAddedHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when a child TableDefinition instance has been created.
        /// </summary>
        public event EventHandler<TableDefinitionCreatedEventArgs> ChildTableDefinitionAdded
        {
            add
            {
                this.childTableDefinitionAddedHandler += value;
            }
            remove
            {
                this.childTableDefinitionAddedHandler -= value;
            }
        }

        /// <summary>
        /// Gets or sets the owner (e.g. RadGridView_DefinitionView) of the table definition.
        /// </summary>
        /// <value>The owner.</value>
        internal DependencyObject Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                if (this.owner == value)
                {
                    return;
                }

                this.owner = value;
                this.ConfigureColumns();
            }
        }

        /// <summary>
        /// Provides ways to configure the fields' properties in table definition.
        /// </summary>
        protected internal virtual void ConfigureColumns()
        {
        }

        /// <summary>
        /// Determines the properties of each field in the table.
        /// </summary>
        public IList<IFieldDescriptor> FieldDescriptors
        {
            get
            {
                if (this.fieldDescriptors == null)
                {
                    this.fieldDescriptors = this.CreateFieldDescriptors();
                }

                return this.fieldDescriptors;
            }
        }

        /// <summary>
        /// Gets FieldDescriptor which is representing the KeyDescriptors in RecordNavigator.
        /// </summary>
        public IFieldDescriptor NavigatorFieldDescriptor
        {
            get
            {
                if (this.navigatorFieldDescriptor == null)
                {
                    this.navigatorFieldDescriptor = this.CreateNavigatorFieldDescriptor();
                }

                return this.navigatorFieldDescriptor;
            }
        }

        /// <summary>
        /// Creates FieldDescriptor which is representing the KeyDescriptors in RecordNavigator.
        /// </summary>
        /// <returns>The navigator field descriptor.</returns>
        protected virtual IFieldDescriptor CreateNavigatorFieldDescriptor()
        {
            return null;
        }

        /// <summary>
        /// Raises the <see cref="E:ChildTableDefinitionAdded"/> event. Use this method to perform custom initialization on child definitions.
        /// </summary>
        /// <param name="e">The <see cref="TableDefinitionCreatedEventArgs"/> instance containing the event data.</param>
        protected internal virtual void OnChildTableDefinitionAdded(TableDefinitionCreatedEventArgs e)
        {
            if (this.childTableDefinitionAddedHandler != null)
            {
                this.childTableDefinitionAddedHandler(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the items source (ItemsSource, DataContext) for the GridViewDefinition. DataSource does not have to be <see cref="T:System.Collections.IEnumerable"/>. When it is not <see cref="T:System.Collections.IEnumerable"/>, the GridViewDefinition will create DataSource using a <see cref="T:Telerik.Windows.Controls.IImplicitCollectionConverter`1"/>.
        /// </summary>
        public object DataSource
        {
            get
            {
                return this.dataSource;
            }

            set
            {
                if (this.dataSource == value)
                {
                    return;
                }

                if (this.dataSource != null)
                {
                    this.DataSourceAdapter.Disconnect();
                }

                this.dataSource = value;
                this.DataSourceAdapter.Initialize(this.dataSource);
                this.OnDataSourceChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the columns are automatically generated from the items in the data source.
        /// </summary>
        public bool AutoGenerateFieldDescriptors
        {
            get
            {
                return this.autoGenerateFieldDescriptors;
            }

            set
            {
                this.autoGenerateFieldDescriptors = value;
            }
        }

        public virtual bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets the properties of the objects in the data source.
        /// </summary>
        /// <value>The <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> representing the properties of the <see cref="P:Telerik.Windows.Controls.Data.RadGridView.DataContext"/> objects.</value>
        internal PropertyDescriptorCollection Properties
        {
            get
            {
                if (this.listTypeData == null)
                {
                    return null;
                }

                return this.listTypeData.PropertyDescriptors;
            }
        }

        /// <summary>
        /// Gets the type of the items.
        /// </summary>
        /// <value>The type of the items.</value>
        internal Type ItemType
        {
            get
            {
                return this.listTypeData.ItemType;
            }
        }

        /// <summary>
        /// Gets or sets the relation to the parent definition. If set to null (default value), the table will represent the root definition.
        /// </summary>
        /// <value>The relation.</value>
        public IRelation Relation
        {
            get
            {
                return this.relation;
            }
            set
            {
                if (!object.ReferenceEquals(value, this.relation))
                {
                    this.relation = value;
                    this.NotifyPropertyChanged("Relation");
                }
            }
        }

        /// <summary>
        /// Gets the details' definitions of this definition.
        /// </summary>
        public TableDefinitionCollection ChildTableDefinitions
        {
            get
            {
                if (this.tableDefinitionCollection == null)
                {
                    this.tableDefinitionCollection = new TableDefinitionCollection(this);
                    if (this.Relation != null && this.Relation.IsSelfReference)
                    {
                        this.CreateSelfReferenceDefinition();
                    }
                }
                return this.tableDefinitionCollection;
            }
        }  

        private void CreateSelfReferenceDefinition()
        {
            TableDefinition tableDefinition = this.CreateChildTableDefinition();
            this.OnTableDefinitionCreated(new TableDefinitionCreatedEventArgs(tableDefinition));
            tableDefinition.ParentListTypeData = this.ParentListTypeData ?? this.listTypeData;
            tableDefinition.relation = this.Relation;

            if (this.Relation is TableRelation)
            {
                tableDefinition.DataSource = this.DataSource;
            }

            this.tableDefinitionCollection.Add(tableDefinition);
        }

        internal DataSourceAdapter DataSourceAdapter
        {
            get
            {
                return this.dataManagerLoader();
            }
        }

        private ListTypeData ParentListTypeData { get; set; }

        public abstract IList<IFieldDescriptor> CreateFieldDescriptors();

        public abstract IDataFieldDescriptor CreateDataFieldDescriptor();

        protected abstract TableDefinition CreateChildTableDefinition();

        protected TableDefinition()
        {
            this.InitializeLoaders();
        }

        private void InitializeLoaders()
        {
            this.dataManagerLoader = LazyLoader
                .New(() => new DataSourceAdapter(this.DataSource));
        }

        protected virtual void OnDataSourceChanged(EventArgs e)
        {
            if(this.DataSource != null)
            {
                this.ReinitializeDefinitionData(this.DataSource);
                this.DataSourceAdapter.RaiseFieldsCreated();
            }
            else
            {
                this.listTypeData = null;

                if (this.AutoGenerateFieldDescriptors)
                  this.ClearAutoGeneratedFields();
            }

            if (this.dataSourceChanged != null)
            {
                this.dataSourceChanged(this, e);
            }
        }

        /// <summary>
        /// Gets a value indicating whether a custom hierarchy is used, i.e. whether <see cref="PreviewDataRecordCreate"/> has subscribers.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if a custom hierarchy is used; otherwise, <c>false</c>.
        /// </value>
        internal bool IsCustomHierarchy
        {
            get
            {
                return this.previewDataRecordCreate != null;
            }
        }

        protected internal virtual void OnPreviewDataRecordCreate(DataRecordCreateEventArgs e)
        {
            if (this.previewDataRecordCreate != null)
            {
                this.previewDataRecordCreate(this, e);
            }
        }

        protected internal virtual void OnTableDefinitionCreated(TableDefinitionCreatedEventArgs e)
        {
            if (this.tableDefinitionCreated != null)
            {
                this.tableDefinitionCreated(this, e);
            }
        }

        private void InitializeDefinitionData(object newDataSource)
        {
            if (this.definitionDataInitialized)
            {
                return;
            }

            this.definitionDataInitialized = true;

            if (this.ParentListTypeData != null)
            {
                this.listTypeData = this.ParentListTypeData;
            }
            else
            {
                this.listTypeData = ListBindingHelper.GetListItemProperties(newDataSource);
            }

            this.InitializeFields();
        }

        private void ReinitializeDefinitionData(object newDataSource)
        {
            this.definitionDataInitialized = false;
            this.InitializeDefinitionData(newDataSource);
        }
        
        private void InitializeFields()
        {
            if (this.AutoGenerateFieldDescriptors)
            {
                this.GenerateFields();
            }
            else
            {
                this.ConfigureFieldDataTypes();
            }

            this.OnTableDefinitionCreated(new TableDefinitionCreatedEventArgs(this));
        }

        private void ConfigureFieldDataTypes()
        {
            foreach (IFieldDescriptor fieldDescriptor in this.FieldDescriptors)
            {
                IDataFieldDescriptor dataFieldDescriptor = fieldDescriptor as IDataFieldDescriptor;
                if (dataFieldDescriptor == null)
                {
                    continue;
                }
              
                Type type = this.GetTypeByUniqueName(dataFieldDescriptor.UniqueName);

                if (type != null)
                {
                      dataFieldDescriptor.DataType = type;
                }
            }     
        }

        internal Type GetTypeByUniqueName(string uniqueName)
        {
            if (this.listTypeData == null)
            {
                return null;
            }

            foreach (PropertyDescriptor descriptor in this.Properties)
            {
                if (descriptor.Name == uniqueName)
                {
                    return descriptor.PropertyType;
                }
            }

            return null;
        }
    
        private void GenerateFields()
        {
            this.ClearAutoGeneratedFields();

            foreach (PropertyDescriptor descriptor in this.Properties)
            {
                if (!TableDefinition.CheckPropertyDescriptor(descriptor))
                {
                    continue;
                }

                IDataFieldDescriptor fieldDescriptor = this.CreateDataFieldDescriptor();
                fieldDescriptor.UniqueName = descriptor.Name;
                fieldDescriptor.HeaderText = descriptor.Name;
                fieldDescriptor.DataType = descriptor.PropertyType;
                fieldDescriptor.IsAutoGenerated = true;
                fieldDescriptor.IsReadOnly = this.IsReadOnly;
                this.FieldDescriptors.Add(fieldDescriptor);
            }
        }

        private void ClearAutoGeneratedFields()
        {
            List<IFieldDescriptor> autoGeneratedFieldDescriptors = new List<IFieldDescriptor>();
            foreach (IFieldDescriptor fieldDescriptor in this.FieldDescriptors)
            {
                IDataFieldDescriptor dataFieldDescriptor = fieldDescriptor as IDataFieldDescriptor;
                if (dataFieldDescriptor != null && dataFieldDescriptor.IsAutoGenerated)
                {
                    autoGeneratedFieldDescriptors.Add(dataFieldDescriptor);
                }
            }

            this.RemoveFields(autoGeneratedFieldDescriptors);
        }

        private void RemoveFields(IList<IFieldDescriptor> fieldsToRemove)
        {
            foreach (IFieldDescriptor fieldDescriptor in fieldsToRemove)
            {
                this.FieldDescriptors.Remove(fieldDescriptor);
            }
        }

        private static bool CheckPropertyDescriptor(PropertyDescriptor descriptor)
        {
            if (descriptor.PropertyType == typeof(IBindingList))
            {
                return false;
            }
            else if (descriptor.PropertyType == typeof(IEnumerable))
            {
                return false;
            }

            return true;
        }

        internal DataSourceAdapter CreateDataManager(RecordManager recordManager)
        {
            if (this.Relation is PropertyRelation)
            {
                DataSourceAdapter newWatcher = new DataSourceAdapter(recordManager.DataSource);
                this.DataSource = newWatcher.DataSource;
                return newWatcher;
            }
            else
            {
                return this.DataSourceAdapter;
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.propertyChanged += value;
            }

            remove
            {
                this.propertyChanged -= value;
            }
        }

        private void NotifyPropertyChanged(string property)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
