/*
 * Holds the child definitions of a TableDefinition and, when built with an owner, prepares each
 * added or replacing child. The child takes the owner's IsReadOnly value and handlers, and the
 * owner is told the child was added.
 */
using System;
using System.Collections.Specialized;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Telerik.Windows.Controls.Core.Data
{
    public class TableDefinitionCollection : RadObservableCollection<TableDefinition>
    {
        #region Fields

        TableDefinition owner;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the TableDefinitionCollection class.
        /// </summary>
        public TableDefinitionCollection() : base() { }
        
        public TableDefinitionCollection(TableDefinition owner)
        {
            this.owner = owner;
        }

        #endregion

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // The parameterless constructor leaves owner null, so such a collection only raises
            // the base notifications.
            if (this.owner == null) return;

            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (TableDefinition childDefinition in e.NewItems)
                {
                    childDefinition.IsReadOnly = this.owner.IsReadOnly;
                    // Copying the owner's handlers onto the child lets definitions added further
                    // down reach the same subscribers; each delegate is cast to
                    // EventHandler<TableDefinitionCreatedEventArgs>.
                    Delegate[] eventHandlers = this.owner.GetInvocationList();
                    if (eventHandlers != null)
                    {
                        foreach (EventHandler<TableDefinitionCreatedEventArgs> handler in eventHandlers)
                            childDefinition.ChildTableDefinitionAdded += handler;
                    }

                    // Raised once per new item, after that item is configured.
                    this.owner.OnChildTableDefinitionAdded(new TableDefinitionCreatedEventArgs(childDefinition));
                }
            }
        }
    }
}
