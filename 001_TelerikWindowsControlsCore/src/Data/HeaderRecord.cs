namespace Telerik.Windows.Controls.Core.Data
{
    using System;
    #region Namespaces.

    #endregion

    /// <summary>
    /// Represents a header record that holds a field for each data field descriptor of its record manager.
    /// </summary>
    public class HeaderRecord : Record
    {
        /// <summary>
        /// Called when the record manager property is updated.
        /// </summary>
        protected override void OnRecordManagerChanged()
        {
            this.InitializeFields();
            this.RecordManager.FieldsCreated += this.RecordManager_FieldsCreated;
        }

        #region Fields Handling

        private void RecordManager_FieldsCreated(object sender, EventArgs e)
        {
            this.InitializeFields();
        }

        private void InitializeFields()
        {
            if (this.RecordManager.FieldDescriptors == null)
            {
                return;
            }

            this.Fields.Clear();
            foreach (IFieldDescriptor descriptor in this.RecordManager.FieldDescriptors)
            {
                IDataFieldDescriptor dataFieldDescriptor = descriptor as IDataFieldDescriptor;

                if (dataFieldDescriptor != null)
                {
                    this.Fields.Add(new Field(this, dataFieldDescriptor));
                }
            }
        }

        #endregion
    }
}
