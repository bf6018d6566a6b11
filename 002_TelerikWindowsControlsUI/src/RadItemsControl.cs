/*
 * Exposes a table definition and data source through its RecordManager dependency property, and
 * reacts to each change of it. The change callback replaces a null manager with a design-time one
 * and gives a manager without a table definition an empty one over a new DataView. It then raises
 * TableDefinitionInitialized and calls the virtual Initialize hook for subclasses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Core.Data;
using System.ComponentModel;
using Telerik.Windows.Controls.UI.GridView;
using System.Data;
using Telerik.Windows.Controls.Core.Data.Grouping;


namespace Telerik.Windows.Controls.UI
{
    public class RadItemsControl : BaseItemsControl
    {
        public event EventHandler<EventArgs> TableDefinitionInitialized;

        /// <summary>
        /// Returns null when no manager is set; DataSource likewise returns null without a table
        /// definition.
        /// </summary>
        public TableDefinition TableDefinition
        {
            get
            {
                if (this.RecordManager != null)
                    return this.RecordManager.TableDefinition;

                return null;
            }
        }

        public static readonly DependencyProperty RecordManagerProperty =
             DependencyProperty.Register("RecordManager", typeof(RecordManager), typeof(RadItemsControl), new PropertyMetadata(OnRecordManagerPropertyChanged));

        private static void OnRecordManagerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadItemsControl owner = (RadItemsControl)d;

            // Assigning the replacement re-enters this callback with the non-null manager, which
            // then runs the steps below, so this call stops here to keep them from running twice.
            if (owner.RecordManager == null)
            {
                owner.RecordManager = UI.GridView.DesignTimeDB.CreateRecordManager();
                return;
            }

            if (owner.RecordManager.TableDefinition == null)
            {
                GridViewTableDefinition tableDefinition = new GridViewTableDefinition();
                tableDefinition.DataSource = new System.Data.DataView();
                owner.RecordManager.Initialize(tableDefinition);
            }

            owner.OnTableDefinitionInitialized(EventArgs.Empty);

            owner.Initialize();
        }

         [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
         public RecordManager RecordManager
         {
             get { return (RecordManager)GetValue(RecordManagerProperty); }
             set { SetValue(RecordManagerProperty, value); }
         }

         public object DataSource
         {
             get
             {
                 if (this.TableDefinition != null)
                     return this.TableDefinition.DataSource;

                 return null;
             }
         }

         public RadItemsControl()
         {
         }

         /// <summary>
         /// Setting the property here runs the change callback, so the manager is initialized and
         /// the event fires during construction, before any outside handler can be attached.
         /// </summary>
         public RadItemsControl(RecordManager recordManager)
         {
             this.RecordManager = recordManager;
         }

         protected virtual void OnTableDefinitionInitialized(EventArgs e)
         {
             if (this.TableDefinitionInitialized != null)
                 this.TableDefinitionInitialized(this, e);
         }

         protected virtual void Initialize()
         {
         }
    }
}
