using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Core
{
    /// <summary>
    /// Specifies the name of the category in which to group the property or event when
    /// displayed in a <see cref="PropertyGrid"/> control set to categorized mode. This class
    /// cannot be inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Initializes a new instance of the SRCategoryAttribute class.
        /// </summary>
        /// <param name="category">The name of the category.</param>
        public SRCategoryAttribute(string category)
            : base(category)
        {
        }

        /// <summary>
        /// This method overrides System.ComponentModel.CategoryAttribute.GetLocalizedString(string).
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return SR.GetString(value);
        }
    }
}
