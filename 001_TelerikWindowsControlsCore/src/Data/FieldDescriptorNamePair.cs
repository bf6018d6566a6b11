/*
 * Holds two field descriptor names, a parent's and a child's, as plain strings, so a relation
 * between descriptors can be described by name rather than by holding the descriptor objects. Both
 * properties can be set freely and are not checked, and the parameterless constructor leaves them
 * null.
 */
namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// A helper element that is used to resolve reference cycle issues.
    /// </summary>
    public class FieldDescriptorNamePair
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldDescriptorNamePair"/> class.
        /// </summary>
        public FieldDescriptorNamePair()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldDescriptorNamePair"/> class.
        /// </summary>
        /// <param name="parentDescriptorFieldName">Name of the parent descriptor field.</param>
        /// <param name="childFieldDescriptorName">Name of the child field descriptor.</param>
        public FieldDescriptorNamePair(string parentDescriptorFieldName, string childFieldDescriptorName)
        {
            // Arguments are taken in parent-then-child order, and neither name is validated, so
            // null or empty strings are stored as given.
            this.ParentFieldDescriptorName = parentDescriptorFieldName;
            this.ChildFieldDescriptorName = childFieldDescriptorName;
        }

        /// <summary>
        /// Gets or sets the name of the parent field descriptor.
        /// </summary>
        /// <value>The name of the parent field descriptor.</value>
        public string ParentFieldDescriptorName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the child field descriptor.
        /// </summary>
        /// <value>The name of the child field descriptor.</value>
        public string ChildFieldDescriptorName
        {
            get;
            set;
        }
    }
}
