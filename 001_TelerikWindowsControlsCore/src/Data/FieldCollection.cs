using System.Diagnostics.CodeAnalysis;

namespace Telerik.Windows.Controls.Core.Data
{
	/// <summary>
	/// Represents a collection of Field objects.
	/// </summary>
    public class FieldCollection : RadCollection<Field>
    {
		/// <summary>
		/// Initializes a new instance of the FieldCollection class.
		/// </summary>
	    public FieldCollection()
	    {
	    }

		/// <summary>
		/// Initializes a new instance of the FieldCollection class.
		/// </summary>
		public FieldCollection(Record record)
		{
            foreach (IFieldDescriptor item in record.RecordManager.FieldDescriptors)
            {
                IDataFieldDescriptor dataFieldDescriptor = item as IDataFieldDescriptor;
                if (dataFieldDescriptor != null)
                    this.Add(new Field(record, dataFieldDescriptor));
            }

		}

		/// <summary>
		/// Gets or sets a Field that has the specified field descriptor name.
		/// </summary>
        public Field this[string fieldUniqueName]
        {
            get
            {
                foreach (Field field in this)
                {
                    if (field.FieldDescriptor.UniqueName == fieldUniqueName)
                        return field;
                }

                return null;
            }
			set
			{
				for (int i = 0; i < this.Count; i++)
				{
					if (this[i].FieldDescriptor.UniqueName == fieldUniqueName)
					{
                        this[i] = value;
						return;
					}
				}

				this.Add(value);
			}
        }
 
		/// <summary>
		/// Gets or sets a Field that has the specified field descriptor.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers")]
        public Field this[IDataFieldDescriptor fieldDescriptor]
        {
            get
            {
                return this[fieldDescriptor.UniqueName];
            }
			set
			{
				this[fieldDescriptor.UniqueName] = value;
			}
        }
    }
}
